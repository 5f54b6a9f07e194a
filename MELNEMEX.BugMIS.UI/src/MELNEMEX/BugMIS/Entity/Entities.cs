/*
 * Entity classes, one per table, that BaseBLL reads and writes by property name: each writable
 * public property except ID is a column on insert and update, and each column fills the property
 * of the same name on read. ID is the key BaseBLL finds and orders by. All are marked
 * Serializable.
 */
using System;
using System.Collections.Generic;

namespace MELNEMEX.BugMIS.Entity
{
    /// <summary>
    /// 项目（表 Project）
    /// </summary>
    [Serializable]
    public class ProjectInfo
    {
        /// <summary>
        /// Generated by the table; never sent on insert or update, filled on read.
        /// </summary>
        public int ID { get; set; }
        public string Name { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// 项目模块（表 ProjectModule）
    /// </summary>
    [Serializable]
    public class ProjectModuleInfo
    {
        public int ID { get; set; }
        /// <summary>
        /// Project_ID-style properties hold the ID of a row in the table named before the
        /// underscore.
        /// </summary>
        public int Project_ID { get; set; }
        public string Name { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// 发布版本（表 ReleaseVersion）
    /// </summary>
    [Serializable]
    public class ReleaseVersionInfo
    {
        public int ID { get; set; }
        public int Project_ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Not nullable, so a NULL column read through Find leaves DateTime.MinValue.
        /// </summary>
        public DateTime PreReleaseTime { get; set; }
        public DateTime ReleaseTime { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// 缺陷（表 Bug）
    /// </summary>
    [Serializable]
    public class BugInfo
    {
        /// <summary>
        /// 新缺陷带一个GUID，插入后凭它找回记录
        /// </summary>
        public BugInfo()
        {
            // Runs also for each row BaseBLL.Find builds, where the stored BugGUID then replaces
            // it unless the column is NULL.
            BugGUID = Guid.NewGuid().ToString();
        }

        public int ID { get; set; }
        public string BugGUID { get; set; }
        public string BugName { get; set; }
        public int Project_ID { get; set; }
        /// <summary>
        /// The list page turns ProjectModule_ID, BugStatus_ID and SeverityType_ID into names with
        /// FindByID on the matching tables.
        /// </summary>
        public int ProjectModule_ID { get; set; }
        public int ReleaseVersion_ID { get; set; }
        public int BugType_ID { get; set; }
        public int BugStatus_ID { get; set; }
        public int SeverityType_ID { get; set; }
        public int PriorityType_ID { get; set; }
        public string Description { get; set; }
        public string Reason { get; set; }
        public string Note { get; set; }
        public string ResolveUser { get; set; }
        /// <summary>
        /// 解决时间，未解决时为空
        /// </summary>
        public DateTime? ResolveTime { get; set; }
        public string ResolvedNote { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// This and LastUpdate are skipped in Bug.Update's change list and become the history row's
        /// ModifyMan and ModifyTime.
        /// </summary>
        public string LastModifyMan { get; set; }
        public DateTime LastUpdate { get; set; }
    }

    /// <summary>
    /// 缺陷类型（表 BugType）
    /// </summary>
    [Serializable]
    public class BugTypeInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// 缺陷状态（表 BugStatus）
    /// </summary>
    [Serializable]
    public class BugStatusInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// 严重程度（表 SeverityType）
    /// </summary>
    [Serializable]
    public class SeverityTypeInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// 优先级（表 PriorityType）
    /// </summary>
    [Serializable]
    public class PriorityTypeInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// 缺陷附件（表 BugAttachment），FilePath 为文件的站点URL
    /// </summary>
    [Serializable]
    public class BugAttachmentInfo
    {
        public int ID { get; set; }
        public int Bug_ID { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// BugAttachment.PostFile maps this URL back to a disk path to delete the file.
        /// </summary>
        public string FilePath { get; set; }
    }

    /// <summary>
    /// 缺陷修改记录（表 BugModifyHistory）：谁、何时、改了什么
    /// </summary>
    [Serializable]
    public class BugModifyHistoryInfo
    {
        public int ID { get; set; }
        public int Bug_ID { get; set; }
        public string ModifyMan { get; set; }
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// Pairs written as "Name: before -&gt; after; ", trimmed at the end.
        /// </summary>
        public string Content { get; set; }
    }

    /// <summary>
    /// 项目可访问的机构（表 ProjectSecurity），OU_ID 为逗号分隔的机构编号
    /// </summary>
    [Serializable]
    public class ProjectSecurityInfo
    {
        public int ID { get; set; }
        /// <summary>
        /// Read by Project.GetProjectByOus with FindByID on the Project table.
        /// </summary>
        public int Project_ID { get; set; }
        /// <summary>
        /// Matched piece by piece after trimming, so "3, 7" and "3,7" match the same organisations.
        /// </summary>
        public string OU_ID { get; set; }
    }

    /// <summary>
    /// 菜单节点（表 Menu），PID 为 -1 的是顶层节点
    /// </summary>
    [Serializable]
    public class MenuNodeInfo
    {
        /// <summary>
        /// Each node starts with an empty list; Children has no setter, so BaseBLL neither writes
        /// nor fills it.
        /// </summary>
        private List<MenuNodeInfo> children = new List<MenuNodeInfo>();

        public int ID { get; set; }
        /// <summary>
        /// Menu.GetTree files a node under the node whose ID equals this value.
        /// </summary>
        public int PID { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public string FunctionID { get; set; }

        /// <summary>
        /// 子节点（由 GetTree 填充，不是表的列）
        /// </summary>
        public List<MenuNodeInfo> Children
        {
            get { return children; }
        }
    }
}
