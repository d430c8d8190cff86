-- Database of the access-control system and the real-name upload tables, loaded into a fresh
-- database (sqlcmd -i schema.sql on a real server). CheckDataTable.Start adds its columns,
-- trigger and the procedure QProjectWorker_Update on top of this at start.

CREATE TABLE QCorp (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    corpCode NVARCHAR(50),
    corpName NVARCHAR(50),
    corpType NVARCHAR(50),
    areaCode NVARCHAR(50),
    registerDate DATETIME,
    sourceAreaCode NVARCHAR(50),
    IsFinish INT,
    requestSerialCode NVARCHAR(200),
    ReturnMessage NVARCHAR(200)
)
GO

CREATE TABLE QProject (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    corpID NVARCHAR(50),
    contractorCorpCode NVARCHAR(50),
    contractorCorpName NVARCHAR(50),
    [name] NVARCHAR(50),
    category NVARCHAR(50),
    areaCode NVARCHAR(50),
    prjStatus NVARCHAR(50),
    sourceAreaCode NVARCHAR(50),
    address NVARCHAR(50),
    prjSize NVARCHAR(50),
    propertyNum NVARCHAR(50),
    functionNum NVARCHAR(50),
    startDate NVARCHAR(50),
    completeDate NVARCHAR(50),
    projectCode NVARCHAR(50),
    IsFinish INT,
    requestSerialCode NVARCHAR(200)
)
GO

CREATE TABLE QbuilderLicenses (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    ProjectID INT,
    builderLicenseNum NVARCHAR(50)
)
GO

-- corpCode holds QCorp.ID
CREATE TABLE QProjectSubContractor (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    ProjectID INT,
    corpCode INT,
    corpType NVARCHAR(50),
    corpName NVARCHAR(50),
    entryTime DATETIME,
    exitTime DATETIME,
    pmName NVARCHAR(50),
    pmIDCardType NVARCHAR(50),
    pmIDCardNumber NVARCHAR(50),
    pmPhone NVARCHAR(50),
    pmCode NVARCHAR(50),
    IsFinish INT,
    requestSerialCode NVARCHAR(200),
    ReturnMessage NVARCHAR(200)
)
GO

CREATE TABLE QTeam (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    ProjectID INT,
    ProjectSubContractorID INT,
    teamName NVARCHAR(50),
    teamSysNo NVARCHAR(50),
    IsFinish INT,
    requestSerialCode NVARCHAR(200),
    ReturnMessage NVARCHAR(200)
)
GO

-- WEEstate has no default here: CheckDataTable adds it
CREATE TABLE QProjectWorker (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    EmpID NVARCHAR(50),
    TeamID INT,
    isTeamLeader INT,
    idCardType NVARCHAR(50),
    workType NVARCHAR(50),
    workRole INT,
    politicsType NVARCHAR(50),
    cultureLevelType NVARCHAR(50),
    grantOrg NVARCHAR(50),
    headImage NVARCHAR(50),
    manageType NVARCHAR(50),
    IsWEE INT,
    WEEstate INT,
    WEErequestSerialCode NVARCHAR(200),
    WEEReturnMessage NVARCHAR(200),
    IsFinish INT,
    requestSerialCode NVARCHAR(200),
    ReturnMessage NVARCHAR(200),
    isUpdate INT DEFAULT 0,
    projectIsFinish INT DEFAULT 0,
    projectIsUpdate INT DEFAULT 0,
    requestSerialCode2 NVARCHAR(200),
    ReturnMessage2 NVARCHAR(200)
)
GO

CREATE TABLE TEmployee (
    EmployeeID INT IDENTITY(1,1) PRIMARY KEY,
    EmpID NVARCHAR(50),
    EmployeeCode NVARCHAR(50),
    EmployeeName NVARCHAR(50),
    EnglishName NVARCHAR(50),
    CardNo NVARCHAR(50),
    pin NVARCHAR(50),
    EmpEnable INT DEFAULT 1,
    Sex INT,
    Birthday DATETIME,
    PersonCode NVARCHAR(50),
    Home NVARCHAR(100),
    Phone NVARCHAR(50),
    Email NVARCHAR(50),
    Car NVARCHAR(50),
    JobID INT,
    DeptID INT,
    Photo VARBINARY(MAX),
    RegDate DATETIME,
    EndDate DATETIME,
    ACCESSID INT,
    [Deleted] INT DEFAULT 0,
    Leave INT DEFAULT 0,
    LeaveDate DATETIME,
    BeKQ INT,
    [Password] NVARCHAR(50),
    MapID INT,
    [Status] INT,
    TimeStampx NVARCHAR(50),
    [TimeStamp] NVARCHAR(50),
    isBlackCard INT,
    RalnonoString NVARCHAR(200),
    BeInt INT,
    PhotoName NVARCHAR(100),
    MaxCardTimes INT,
    CardTimesNow INT,
    QRCode NVARCHAR(100),
    Note4 NVARCHAR(50)
)
GO

-- employees removed from TEmployee, kept so that their card events still show a name
CREATE TABLE TEmpDeleted (
    EmployeeID INT PRIMARY KEY,
    EmpID NVARCHAR(50),
    EmployeeCode NVARCHAR(50),
    EmployeeName NVARCHAR(50),
    EnglishName NVARCHAR(50),
    CardNo NVARCHAR(50),
    pin NVARCHAR(50),
    EmpEnable INT,
    Sex INT,
    Birthday DATETIME,
    PersonCode NVARCHAR(50),
    Home NVARCHAR(100),
    Phone NVARCHAR(50),
    Email NVARCHAR(50),
    Car NVARCHAR(50),
    JobID INT,
    DeptID INT,
    Photo VARBINARY(MAX),
    RegDate DATETIME,
    EndDate DATETIME,
    ACCESSID INT,
    [Deleted] INT,
    Leave INT,
    LeaveDate DATETIME,
    BeKQ INT,
    [Password] NVARCHAR(50),
    MapID INT,
    [Status] INT,
    TimeStampx NVARCHAR(50),
    [TimeStamp] NVARCHAR(50),
    isBlackCard INT,
    RalnonoString NVARCHAR(200),
    BeInt INT,
    PhotoName NVARCHAR(100),
    MaxCardTimes INT,
    CardTimesNow INT,
    QRCode NVARCHAR(100),
    Note4 NVARCHAR(50)
)
GO

CREATE TABLE TACCESS (
    ACCESSID INT PRIMARY KEY,
    AccessName NVARCHAR(50)
)
GO

CREATE TABLE TDeptA (
    DeptID INT PRIMARY KEY,
    DeptName NVARCHAR(50)
)
GO

CREATE TABLE TJob (
    JobID INT PRIMARY KEY,
    JobName NVARCHAR(50)
)
GO

CREATE TABLE TArea (
    AreaID INT PRIMARY KEY,
    AreaName NVARCHAR(50)
)
GO

CREATE TABLE TControl (
    ControlID INT PRIMARY KEY,
    Name NVARCHAR(50),
    AreaID INT,
    [Type] INT,
    Serial NVARCHAR(50),
    NetID INT,
    IP NVARCHAR(50),
    ByIP INT,
    port INT
)
GO

CREATE TABLE TDoor (
    DoorID INT PRIMARY KEY,
    DoorName NVARCHAR(50),
    ControlID INT
)
GO

CREATE TABLE TEventType (
    EventID INT PRIMARY KEY,
    Event NVARCHAR(50),
    [Level] INT,
    Background INT,
    FrontColor INT,
    Alarm INT,
    affirm INT
)
GO

CREATE TABLE TEvent (
    EventID INT IDENTITY(1,1) PRIMARY KEY,
    EventTime DATETIME,
    EmployeeID INT,
    EmpID NVARCHAR(50),
    CardNo NVARCHAR(50),
    PhotoFileName NVARCHAR(100),
    ControlID INT,
    DoorID INT,
    Reader INT,
    EventType INT,
    Modify INT,
    UserID INT,
    ArformTime DATETIME,
    VideoFile1 NVARCHAR(100),
    VideoFile2 NVARCHAR(100),
    Note NVARCHAR(100),
    ESDValue NVARCHAR(50),
    SaveTimeStamp DATETIME,
    IsFinish INT,
    requestSerialCode NVARCHAR(200),
    ReturnMessage NVARCHAR(200)
)
GO

CREATE TABLE TOperator (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    UserName NVARCHAR(50),
    [Password] NVARCHAR(50)
)
GO

CREATE VIEW VEmployee
AS
SELECT t.EmployeeID, t.EmpID, t.EmployeeCode, t.EmployeeName, t.EnglishName, t.CardNo, t.Sex,
       t.Birthday, t.PersonCode, t.Home, t.Phone, t.JobID, t.DeptID, t.ACCESSID, t.PhotoName,
       t.QRCode, t.Note4, t.EmpEnable, t.[Deleted], j.JobName, d.DeptName, a.AccessName
  FROM TEmployee t LEFT JOIN TJob j ON j.JobID = t.JobID
  LEFT JOIN TDeptA d ON d.DeptID = t.DeptID
  LEFT JOIN TACCESS a ON a.ACCESSID = t.ACCESSID
GO

INSERT INTO TACCESS (ACCESSID, AccessName) VALUES (1, N'全部门')
INSERT INTO TACCESS (ACCESSID, AccessName) VALUES (2, N'办公区')
GO

INSERT INTO TDeptA (DeptID, DeptName) VALUES (0, N'未分配')
INSERT INTO TDeptA (DeptID, DeptName) VALUES (1, N'工程部')
INSERT INTO TDeptA (DeptID, DeptName) VALUES (2, N'安全部')
GO

INSERT INTO TJob (JobID, JobName) VALUES (0, N'未分配')
INSERT INTO TJob (JobID, JobName) VALUES (1, N'工人')
INSERT INTO TJob (JobID, JobName) VALUES (2, N'管理人员')
GO

-- entries 11,20,22,24,26,62 and exits 10,21,23,25,27,63 (DALEvent)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (10, N'刷卡出门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (11, N'刷卡进门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (20, N'密码进门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (21, N'密码出门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (22, N'卡加密码进门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (23, N'卡加密码出门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (24, N'指纹进门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (25, N'指纹出门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (26, N'人脸进门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (27, N'人脸出门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (62, N'二维码进门', 0, 0, 0, 0, 0)
INSERT INTO TEventType (EventID, Event, [Level], Background, FrontColor, Alarm, affirm) VALUES (63, N'二维码出门', 0, 0, 0, 0, 0)
GO

INSERT INTO TOperator (UserName, [Password]) VALUES (N'admin', N'admin')
GO
