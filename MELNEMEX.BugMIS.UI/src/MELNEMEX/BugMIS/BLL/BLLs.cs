/*
 * Business classes for each table, most of them adding nothing to BaseBLL. Project filters
 * projects by the organisation lists in ProjectSecurity rows. Bug.Update writes a BugModifyHistory
 * row naming the changed properties after a successful update. BugAttachment saves uploaded files
 * under the upload folder, records them, and removes deleted ones from both disk and table. Menu
 * rebuilds a tree from the flat Menu rows. The classes reach one another through BLLFactory
 * instances, so each call goes to the same object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using MireRel.Common.DataAccess;
using MELNEMEX.BugMIS.Entity;

namespace MELNEMEX.BugMIS.BLL
{
    /// <summary>
    /// 项目
    /// </summary>
    public class Project : BaseBLL<ProjectInfo>
    {
        /// <summary>
        /// 给定机构可访问的项目（见项目权限 ProjectSecurity）
        /// </summary>
        /// <param name="ous">机构编号</param>
        public List<ProjectInfo> GetProjectByOus(List<string> ous)
        {
            // Every ProjectSecurity row is loaded, and each matching row costs one more FindByID
            // query; ous must not be null.
            List<ProjectInfo> list = new List<ProjectInfo>();
            foreach (ProjectSecurityInfo security in BLLFactory<ProjectSecurity>.Instance.GetAll())
            {
                // OU_ID is a comma-separated list; + "" turns null into an empty string so Split
                // still works, and each piece is trimmed before the match, e.g. OU_ID "3, 7" with
                // ous ["7"] matches.
                if ((security.OU_ID + "").Split(',').Any(ou => ous.Contains(ou.Trim())))
                {
                    // A project named by two matching security rows is added twice; the result
                    // follows the ID order of ProjectSecurity.
                    ProjectInfo info = FindByID(security.Project_ID.ToString());
                    // A security row whose project no longer exists is skipped.
                    if (info != null)
                    {
                        list.Add(info);
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// 项目模块
    /// </summary>
    public class ProjectModule : BaseBLL<ProjectModuleInfo>
    {
    }

    /// <summary>
    /// 发布版本
    /// </summary>
    public class ReleaseVersion : BaseBLL<ReleaseVersionInfo>
    {
    }

    /// <summary>
    /// 缺陷
    /// </summary>
    public class Bug : BaseBLL<BugInfo>
    {
        /// <summary>
        /// 更新缺陷，并记下修改人、修改时间（LastModifyMan、LastUpdate）和改动的字段
        /// </summary>
        public override bool Update(BugInfo info, string id)
        {
            // The stored record must be read before base.Update, or the before and after values
            // would be the same.
            BugInfo old = FindByID(id);
            bool ret = base.Update(info, id);
            // No history is written when no row was updated or the bug did not exist beforehand.
            if (ret && old != null)
            {
                StringBuilder content = new StringBuilder();
                // Every public property is compared as text; + "" maps null to "", so null and an
                // empty string count as unchanged.
                foreach (PropertyInfo p in typeof(BugInfo).GetProperties())
                {
                    string before = p.GetValue(old, null) + "", after = p.GetValue(info, null) + "";
                    // LastUpdate and LastModifyMan are left out because they differ on every edit
                    // and are recorded as ModifyTime and ModifyMan instead.
                    if (before != after && p.Name != "LastUpdate" && p.Name != "LastModifyMan")
                    {
                        // E.g. BugStatus_ID going from 1 to 3 appends "BugStatus_ID: 1 -> 3; ".
                        content.AppendFormat("{0}: {1} -> {2}; ", p.Name, before, after);
                    }
                }
                // A history row is still written when no compared property changed, with empty
                // Content.
                BugModifyHistoryInfo history = new BugModifyHistoryInfo();
                // id has already been parsed by FindByID, so this conversion cannot fail here.
                history.Bug_ID = Convert.ToInt32(id);
                history.ModifyMan = info.LastModifyMan;
                history.ModifyTime = info.LastUpdate;
                // Trim drops the trailing space after the last "; ".
                history.Content = content.ToString().Trim();
                // The update is already saved when this runs, so an exception here reaches the
                // caller after the change.
                BLLFactory<BugModifyHistory>.Instance.Insert(history);
            }
            return ret;
        }
    }

    /// <summary>
    /// 缺陷类型
    /// </summary>
    public class BugType : BaseBLL<BugTypeInfo>
    {
    }

    /// <summary>
    /// 缺陷状态
    /// </summary>
    public class BugStatus : BaseBLL<BugStatusInfo>
    {
    }

    /// <summary>
    /// 严重程度
    /// </summary>
    public class SeverityType : BaseBLL<SeverityTypeInfo>
    {
    }

    /// <summary>
    /// 优先级
    /// </summary>
    public class PriorityType : BaseBLL<PriorityTypeInfo>
    {
    }

    /// <summary>
    /// 缺陷附件：文件存放在站点下appSettings的UploadPath目录（默认Upload）
    /// </summary>
    public class BugAttachment : BaseBLL<BugAttachmentInfo>
    {
        /// <summary>
        /// 保存上传的文件并记下附件，再删除移除的附件及其文件
        /// </summary>
        /// <param name="bugId">缺陷ID</param>
        /// <param name="page">当前页面</param>
        /// <param name="files">上传的文件，可为null</param>
        /// <param name="deletedFiles">移除的附件（ID列），可为null</param>
        public void PostFile(int bugId, Page page, HttpFileCollection files, DataTable deletedFiles)
        {
            // A virtual folder path such as "~/Upload/" when the UploadPath key is absent.
            string folder = "~/" + (ConfigurationManager.AppSettings["UploadPath"] ?? "Upload") + "/";
            // A null files collection simply skips the loop.
            for (int i = 0; files != null && i < files.Count; i++)
            {
                HttpPostedFile file = files[i];
                // File inputs with no chosen file arrive with an empty FileName and are skipped.
                if (string.IsNullOrEmpty(file.FileName))
                {
                    continue;
                }
                BugAttachmentInfo info = new BugAttachmentInfo();
                info.Bug_ID = bugId;
                // Path.GetFileName keeps only the name when the client sends a full path, e.g.
                // "C:\docs\a.txt" becomes "a.txt".
                info.FileName = Path.GetFileName(file.FileName);
                // The stored name is a 32-hex-digit GUID plus the original extension, so two
                // uploads named alike never overwrite each other.
                string url = folder + Guid.NewGuid().ToString("N") + Path.GetExtension(info.FileName);
                // Creating the folder is a no-op when it already exists.
                Directory.CreateDirectory(page.Server.MapPath(folder));
                file.SaveAs(page.Server.MapPath(url));
                // FilePath keeps the resolved application URL; the delete below maps it back to a
                // disk path.
                info.FilePath = page.ResolveUrl(url);
                Insert(info);
            }
            if (deletedFiles != null)
            {
                foreach (DataRow row in deletedFiles.Rows)
                {
                    // deletedFiles must have an ID column; rows whose attachment is already gone
                    // are skipped.
                    BugAttachmentInfo info = FindByID(row["ID"].ToString());
                    if (info != null)
                    {
                        // The file is removed before its row; File.Delete does not throw when the
                        // file itself is already missing.
                        File.Delete(page.Server.MapPath(info.FilePath));
                        DeleteByCondition("ID=@ID", DBHelper.CreateParameter("ID", info.ID));
                    }
                }
            }
        }

        /// <summary>
        /// 缺陷的附件，列为 ID、FileName、FilePath
        /// </summary>
        public DataTable GetFilesByBugId(int bugId)
        {
            // Tables[0] is the single result set of this query.
            return DBHelper.ExecuteDataset(Connection(), CommandType.Text, "SELECT ID, FileName, FilePath FROM BugAttachment WHERE Bug_ID=@Bug_ID ORDER BY ID", DBHelper.CreateParameter("Bug_ID", bugId)).Tables[0];
        }
    }

    /// <summary>
    /// 缺陷修改记录
    /// </summary>
    public class BugModifyHistory : BaseBLL<BugModifyHistoryInfo>
    {
        /// <summary>
        /// 缺陷的全部修改记录
        /// </summary>
        public List<BugModifyHistoryInfo> GetAllByBugID(int bugId)
        {
            // Rows come back in ID order, which is the order they were inserted.
            return Find("Bug_ID=@Bug_ID", DBHelper.CreateParameter("Bug_ID", bugId));
        }
    }

    /// <summary>
    /// 项目权限：项目可访问的机构
    /// </summary>
    public class ProjectSecurity : BaseBLL<ProjectSecurityInfo>
    {
        /// <summary>
        /// 项目可访问的机构编号（逗号分隔），没有记录时为空串
        /// </summary>
        public string GetOUsByProjectID(int projectId)
        {
            // If a project has several security rows, only the one with the lowest ID is used.
            ProjectSecurityInfo info = FindSingle("Project_ID=@Project_ID", DBHelper.CreateParameter("Project_ID", projectId));
            // A row with a null OU_ID also yields "".
            return info == null ? "" : info.OU_ID + "";
        }
    }

    /// <summary>
    /// 菜单
    /// </summary>
    public class Menu : BaseBLL<MenuNodeInfo>
    {
        /// <summary>
        /// 菜单树：顶层节点（PID为-1）的列表，子节点在各节点的Children中
        /// </summary>
        public ArrayList GetTree()
        {
            // GetAll builds fresh objects on each call, so Children never holds nodes from an
            // earlier call.
            ArrayList tree = new ArrayList();
            List<MenuNodeInfo> all = GetAll();
            foreach (MenuNodeInfo node in all)
            {
                // A linear search per node; a node goes under any node whose ID equals its PID.
                MenuNodeInfo parent = all.Find(n => n.ID == node.PID);
                if (parent != null)
                {
                    parent.Children.Add(node);
                }
                else if (node.PID == -1)
                {
                    tree.Add(node);
                }
            }
            return tree;
        }
    }
}
