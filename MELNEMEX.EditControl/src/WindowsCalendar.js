<script type="text/javascript">
// 日期选择：点击输入框弹出月历，选中日期后以 yyyy-MM-dd 填入输入框
function setday(input) {
	if (input.readOnly || input.disabled) return;
	var old = document.getElementById("__calendar");
	if (old) old.parentNode.removeChild(old);
	var box = document.createElement("div"), r = input.getBoundingClientRect();
	box.id = "__calendar";
	box.style.cssText = "position:absolute;z-index:999;background:#fff;border:1px solid #7f96be;padding:2px;font:12px sans-serif";
	box.style.left = (r.left + window.pageXOffset) + "px";
	box.style.top = (r.bottom + window.pageYOffset) + "px";
	var m = /^(\d{4})-(\d{1,2})/.exec(input.value), now = new Date();
	var y = m ? +m[1] : now.getFullYear(), mon = m ? m[2] - 1 : now.getMonth();
	function pad(n) { return (n < 10 ? "0" : "") + n; }
	function draw() {
		var first = new Date(y, mon, 1).getDay(), days = new Date(y, mon + 1, 0).getDate();
		var h = "<table cellspacing=1><tr><td><a href='#' data-d='-1'>&lt;</a></td><td colspan=5 align=center>" + y + "-" + pad(mon + 1)
			+ "</td><td><a href='#' data-d='1'>&gt;</a></td></tr><tr><td>Su</td><td>Mo</td><td>Tu</td><td>We</td><td>Th</td><td>Fr</td><td>Sa</td></tr><tr>";
		for (var i = 0; i < first; i++) h += "<td></td>";
		for (var d = 1; d <= days; d++) {
			h += "<td align=right><a href='#' data-v='" + y + "-" + pad(mon + 1) + "-" + pad(d) + "'>" + d + "</a></td>";
			if ((first + d) % 7 == 0) h += "</tr><tr>";
		}
		box.innerHTML = h + "</tr><tr><td colspan=7 align=center><a href='#' data-v=''>\u6e05\u7a7a</a> <a href='#' data-c='1'>\u5173\u95ed</a></td></tr></table>";
	}
	box.onclick = function (e) {
		var a = e.target, v = a.getAttribute("data-v"), s = a.getAttribute("data-d");
		if (a.tagName != "A") return false;
		if (s) { mon += +s; if (mon < 0) { mon = 11; y--; } if (mon > 11) { mon = 0; y++; } draw(); return false; }
		if (v != null) input.value = v;
		box.parentNode.removeChild(box);
		return false;
	};
	draw();
	document.body.appendChild(box);
}
// 限制输入长度：已达 max 个字符（不含选中将被替换的文字）时不接受按键
function InputCheck(input, max) {
	var e = window.event;
	if (e && (e.charCode === 0 || e.ctrlKey || e.metaKey)) return true;
	return input.value.length - ((input.selectionEnd || 0) - (input.selectionStart || 0)) < max;
}
// 粘贴后把超出 max 的部分截去
function PasteCheck(input, max) {
	setTimeout(function () { if (input.value.length > max) input.value = input.value.substring(0, max); }, 0);
	return true;
}
</script>
