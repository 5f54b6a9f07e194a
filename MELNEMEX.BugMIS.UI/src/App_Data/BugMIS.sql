CREATE TABLE Project (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(50),
    Creator NVARCHAR(50),
    CreateTime DATETIME,
    Note NVARCHAR(255)
)
GO

CREATE TABLE ProjectModule (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    Project_ID INT,
    Name NVARCHAR(50),
    Creator NVARCHAR(50),
    CreateTime DATETIME,
    Note NVARCHAR(255)
)
GO

CREATE TABLE ReleaseVersion (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    Project_ID INT,
    Name NVARCHAR(50),
    PreReleaseTime DATETIME,
    ReleaseTime DATETIME,
    Creator NVARCHAR(50),
    CreateTime DATETIME,
    Note NVARCHAR(255)
)
GO

CREATE TABLE BugType (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(50),
    Note NVARCHAR(255)
)
GO

CREATE TABLE BugStatus (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(50),
    Note NVARCHAR(255)
)
GO

CREATE TABLE SeverityType (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(50),
    Note NVARCHAR(255)
)
GO

CREATE TABLE PriorityType (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(50),
    Note NVARCHAR(255)
)
GO

CREATE TABLE Bug (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    BugGUID NVARCHAR(50),
    BugName NVARCHAR(255),
    Project_ID INT,
    ProjectModule_ID INT,
    ReleaseVersion_ID INT,
    BugType_ID INT,
    BugStatus_ID INT,
    SeverityType_ID INT,
    PriorityType_ID INT,
    Description NVARCHAR(MAX),
    Reason NVARCHAR(MAX),
    Note NVARCHAR(MAX),
    ResolveUser NVARCHAR(50),
    ResolveTime DATETIME,
    ResolvedNote NVARCHAR(MAX),
    Creator NVARCHAR(50),
    CreateTime DATETIME,
    LastModifyMan NVARCHAR(50),
    LastUpdate DATETIME
)
GO

CREATE TABLE BugAttachment (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    Bug_ID INT,
    FileName NVARCHAR(255),
    FilePath NVARCHAR(255)
)
GO

CREATE TABLE BugModifyHistory (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    Bug_ID INT,
    ModifyMan NVARCHAR(50),
    ModifyTime DATETIME,
    Content NVARCHAR(MAX)
)
GO

CREATE TABLE ProjectSecurity (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    Project_ID INT,
    OU_ID NVARCHAR(MAX)
)
GO

CREATE TABLE Menu (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    PID INT DEFAULT -1,
    Name NVARCHAR(50),
    URL NVARCHAR(255),
    FunctionID NVARCHAR(50)
)
GO

INSERT INTO BugType (Name) VALUES (N'模块功能缺陷')
GO
INSERT INTO BugType (Name) VALUES (N'界面缺陷')
GO
INSERT INTO BugType (Name) VALUES (N'性能缺陷')
GO
INSERT INTO BugType (Name) VALUES (N'文档缺陷')
GO
INSERT INTO BugType (Name) VALUES (N'其他')
GO

INSERT INTO BugStatus (Name) VALUES (N'未解决')
GO
INSERT INTO BugStatus (Name) VALUES (N'处理中')
GO
INSERT INTO BugStatus (Name) VALUES (N'已解决')
GO
INSERT INTO BugStatus (Name) VALUES (N'已关闭')
GO

INSERT INTO SeverityType (Name) VALUES (N'致命')
GO
INSERT INTO SeverityType (Name) VALUES (N'严重')
GO
INSERT INTO SeverityType (Name) VALUES (N'一般')
GO
INSERT INTO SeverityType (Name) VALUES (N'轻微')
GO

INSERT INTO PriorityType (Name) VALUES (N'紧急')
GO
INSERT INTO PriorityType (Name) VALUES (N'高')
GO
INSERT INTO PriorityType (Name) VALUES (N'一般')
GO
INSERT INTO PriorityType (Name) VALUES (N'低')
GO

INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (-1, N'首页', N'default.aspx', N'')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (-1, N'项目列表', N'Pages/Project/ListProject.aspx', N'Project')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (-1, N'缺陷列表', N'Pages/Bug/ListBug.aspx', N'Bug')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (-1, N'模块列表', N'Pages/ProjectModule/ListProjectModule.aspx', N'ProjectModule')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (-1, N'版本列表', N'Pages/ReleaseVersion/ListReleaseVersion.aspx', N'ReleaseVersion')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (-1, N'数据字典', N'Dictionary.aspx', N'')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (6, N'缺陷类型', N'Pages/BugType/ListBugType.aspx', N'BugType')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (6, N'缺陷状态', N'Pages/BugStatus/ListBugStatus.aspx', N'BugStatus')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (6, N'严重程度', N'Pages/SeverityType/ListSeverityType.aspx', N'SeverityType')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (6, N'优先级', N'Pages/PriorityType/ListPriorityType.aspx', N'PriorityType')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (-1, N'缺陷附件', N'Pages/BugAttachment/ListBugAttachment.aspx', N'BugAttachment')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (-1, N'项目权限', N'Pages/ProjectSecurity/ListProjectSecurity.aspx', N'ProjectSecurity')
GO
INSERT INTO Menu (PID, Name, URL, FunctionID) VALUES (-1, N'修改密码', N'ModifyPassword.aspx', N'')
GO
