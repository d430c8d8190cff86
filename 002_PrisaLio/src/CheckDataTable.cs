/*
 * Brings the database schema up to what the rest of the program expects, and is called at
 * application start. Start builds a list of SQL scripts that add missing columns, widen or relax
 * existing columns, recreate a trigger on TEmployee, bind a default on weestate and recreate the
 * QProjectWorker_Update procedure. It then passes each script to DAL.SQLHelper.ExecuteSqlWithGo in
 * list order. Each script is tried on its own, so a failure is logged and the remaining scripts
 * still run. Because Start runs on every launch, most scripts are written so that a repeat run
 * leaves the schema as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace PrisaLio
{
    /// <summary>
    /// 创建数据表
    /// </summary>
    public class CheckDataTable
    {
        /// <summary>
        /// 启动
        /// </summary>
        public static void Start()
        {
            //添加字段sourceAreaCode、contractorCorpCode、contractorCorpName
            string sqlProject2 = " if not exists (select * from syscolumns where id=object_id('QCorp') and name='sourceAreaCode') alter table [QCorp] add sourceAreaCode nvarchar(50) default null WITH VALUES \r\nGO";
            // The syscolumns check skips a column that already exists, which lets these scripts
            // run on every start. WITH VALUES writes the default into rows that already exist:
            // null for these nvarchar columns, 0 for the int flags further down.
            string sqlProject3 = " if not exists (select * from syscolumns where id=object_id('QProject') and name='sourceAreaCode') alter table [QProject] add sourceAreaCode nvarchar(50) default null WITH VALUES \r\nGO";
            string sqlProject4 = " if not exists (select * from syscolumns where id=object_id('QProject') and name='contractorCorpCode') alter table [QProject] add contractorCorpCode nvarchar(50) default null WITH VALUES \r\nGO";
            string sqlProject5 = " if not exists (select * from syscolumns where id=object_id('QProject') and name='contractorCorpName') alter table [QProject] add contractorCorpName nvarchar(50) default null WITH VALUES \r\nGO";
            //2019年12月20日 17:32:26 修改支持更新工人
            string sqlProjectWorker1 = " if not exists (select * from syscolumns where id=object_id('QProjectWorker') and name='isUpdate') alter table [QProjectWorker] add isUpdate int default 0 WITH VALUES \r\nGO";
            //2019-12-21 18:45:59 修改工人同步工人信息存储过程
            string sqlProjectWorker2 = "\r\nIF exists (select 1 from dbo.sysobjects where id = object_id(N'[dbo].[QProjectWorker_Update]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)\r\ndrop procedure [dbo].[QProjectWorker_Update]\r\nSET ANSI_NULLS ON\r\nGO\r\nSET QUOTED_IDENTIFIER ON\r\nGO\r\nCREATE PROCEDURE [dbo].[QProjectWorker_Update]\r\n    @EmpID        NVARCHAR(50),\r\n    @TeamID \t  INT ,\r\n    @isTeamLeader INT ,\t\r\n    @idCardType   NVARCHAR(50),\t\t\r\n    @workType     NVARCHAR(50), \r\n    @workRole     INT, \r\n    @politicsType NVARCHAR(50),\r\n    @cultureLevelType NVARCHAR(50),\r\n    @grantOrg     NVARCHAR(50),\r\n    @idCardNumber NVARCHAR(50),\r\n    @cardNumber   NVARCHAR(50),\r\n    @nation       NVARCHAR(50),\r\n    @address      NVARCHAR(50),\r\n    @headImage    NVARCHAR(50),\r\n    @Sex\t  INT ,\r\n    @JobID\t  INT ,\r\n    @DeptID\t  INT ,\r\n    @ACCESSID \t  INT ,\r\n    @EmployeeCode  NVARCHAR(50),\r\n    @EmployeeName  NVARCHAR(50),\r\n    @cellPhone     NVARCHAR(50),\r\n    @Birthday      DATETIME,\r\n    @IsWEE         INT,\r\n    @QRCode        NVARCHAR(100) ,\r\n\t@manageType       NVARCHAR(50)\r\nAS\r\n\r\nUPDATE TEmployee\r\n\t\tSET\r\n\t\t\tEmployeeCode = @EmployeeCode,\r\n\t\t\tEmployeeName = @EmployeeName,\r\n\t\t\tCardNo = @cardNumber,\r\n\t\t\tSex = @Sex,\r\n\t\t\tPersonCode=@idCardNumber,\r\n\t\t\tJobID=@JobID,\r\n\t\t\tDeptID = @DeptID,\r\n\t\t\tNote4=@nation,Phone = @cellPhone,\r\n\t\t\tACCESSID = @ACCESSID,\r\n\t\t\tHome = @address,\r\n\t\t\tBirthday=@Birthday,QRCode = @QRCode,PhotoName = @EmpID+'.png' WHERE EmpID=@EmpID\r\n\r\nUPDATE QProjectWorker\r\nSET\r\n\tTeamID = @TeamID,\r\n\tisTeamLeader = @isTeamLeader,\r\n\tidCardType = @idCardType,\r\n\tworkType = @workType,\r\n\tworkRole = @workRole,\r\n\tpoliticsType = @politicsType,\r\n\tcultureLevelType = @cultureLevelType,\r\n\tgrantOrg = @grantOrg,\r\n\theadImage = @headImage,isUpdate = 1,projectIsUpdate=1, IsWEE = @IsWEE , manageType=@manageType WHERE EmpID = @EmpID\r\n\r\n\r\nRETURN 99\r\n\r\n\r\n\r\nGO\r\n\r\n\r\n\r\n";
            //2020年03月12日14:27:33 更改分包表字段
            string sqlProjectSubContractor = "\r\nalter table qprojectsubcontractor alter column requestSerialCode NVARCHAR(200);\r\n";
            // Alter-column scripts run without a guard on every start, and redefining a column to
            // the type it already has leaves it unchanged. These two also make corpType and
            // corpName nullable.
            string sqlProjectSubContractor1 = "\r\nalter table qprojectsubcontractor alter column corpType NVARCHAR(50)  null  ;\r\n";
            string sqlProjectSubContractor2 = "\r\nalter table qprojectsubcontractor alter column corpName NVARCHAR(50)  null ;\r\n";
            //2020年4月10日13:31:31 修改下载工人接口，添加表字段projectIsFinish
            string sqlProjectWorkerProjectIsFinish = " if not exists (select * from syscolumns where id=object_id('QProjectWorker') and name='projectIsFinish') alter table [QProjectWorker] add projectIsFinish int default 0 WITH VALUES \r\nGO";
            //2020年4月10日13:31:34 修改下载工人接口，添加表字段projectIsUpdate
            string sqlProjectWorkerProjectIsUpdate = " if not exists (select * from syscolumns where id=object_id('QProjectWorker') and name='projectIsUpdate') alter table [QProjectWorker] add projectIsUpdate int default 0 WITH VALUES \r\nGO";
            //2020年4月29日14:43:28 WEE信息的requestserialCode需要加长
            string sqlProjectWorkerWEE = "\r\nalter table QProjectWorker alter column WEErequestSerialCode NVARCHAR(200);\r\n";
            //2020年4月30日15:32:06 人员修改x1后WEE主数据变为空的BUG
            string sqlProjectWorkerWEE2 = " if not exists (select * from syscolumns where id=object_id('QProjectWorker') and name='requestSerialCode2') alter table [QProjectWorker] add requestSerialCode2 nvarchar(200) default null WITH VALUES \r\nGO";
            // requestSerialCode2 and ReturnMessage2 are a second pair of nvarchar(200) columns on
            // QProjectWorker, next to the WEE request fields.
            string sqlProjectWorkerWEE3 = " if not exists (select * from syscolumns where id=object_id('QProjectWorker') and name='ReturnMessage2') alter table [QProjectWorker] add ReturnMessage2 nvarchar(200) default null WITH VALUES \r\nGO";
            //2020年04月30日 11:56:33 考勤信息保存过长
            string sqlEventWorker = "\r\nalter table TEvent alter column requestSerialCode NVARCHAR(200);\r\n";
            //项目长度
            string sqlCorpId = "\r\nalter table qproject alter column corpID NVARCHAR(50)  null ;\r\n";
            // requestSerialCode is widened to 200 characters in QProject, QCorp and QTeam,
            // matching the QProjectWorker, TEvent and subcontractor columns above.
            string sqlProject = "\r\nalter table qproject alter column requestSerialCode NVARCHAR(200) ;\r\n";
            string sqlCorp = "\r\nalter table qcorp alter column requestSerialCode NVARCHAR(200) ;\r\n";

            string sqlTeam = "\r\nalter table qteam alter column requestSerialCode NVARCHAR(200) ;\r\n";

            // Drops and recreates an AFTER UPDATE trigger on TEmployee. The GO before CREATE
            // TRIGGER is there because SQL Server requires that statement to open its batch. The
            // trigger rolls back an update that sets EmpID to '' when the QProjectWorker row found
            // by the old EmpID has IsWee = 1, or IsWee = 0 with WeeState other than 1 or null.
            // Example: IsWee 0 with WeeState null is rolled back, while IsWee 0 with WeeState 1 is
            // allowed. If no worker row exists, @iswee stays null and the update is allowed.
            string TsqlCantDelete = "\r\n\r\nIF EXISTS (SELECT NAME FROM SYSOBJECTS WHERE XTYPE = 'TR' AND NAME = 'CantDelete')\r\n      DROP TRIGGER CantDelete\r\nGO\r\n\r\nCREATE TRIGGER [dbo].[CantDelete] ON [dbo].[TEmployee]\r\n   AFTER update\r\nAS \r\nBEGIN\r\n   Declare @empid nvarchar(100);\r\n   Declare @beempid nvarchar(100);\r\n   Declare @iswee int;\r\n    Declare @weestate int;\r\n\tSelect @beempid=EmpID  From deleted ;\r\n\tselect @empid=EmpID  from inserted;\r\n\tselect @iswee=IsWee,@weestate=WeeState from qprojectworker where empid=@beempid;\r\nIF(@empid='' and( @iswee=1 or(@iswee=0 and @weestate<>1) or (@iswee=0 and @weestate is null)))\r\nBegin\r\n\t\t\trollback \r\n\t\tEND\r\n\r\nEND\r\n\r\n\r\n\r\nGO\r\n";

            // Binds a default of 0 to weestate. This script has no existence check, so where a
            // default is already bound, the error goes to the catch in the loop below.
            string sqlModify = "ALTER TABLE [dbo].[qprojectworker]  ADD DEFAULT ((0)) FOR [weestate]\r\nGO";
            // The order of this list is the order in which the scripts run.
            List<string> lstSqlText = new List<string>
            {
                
                sqlProject2,
                sqlProject3,
                sqlProjectWorker1,
                sqlProjectSubContractor,sqlProjectSubContractor1,sqlProjectSubContractor2,
                sqlProject4,sqlProject5,
                sqlProjectWorkerProjectIsFinish,sqlProjectWorkerProjectIsUpdate,
                sqlProjectWorkerWEE,sqlProjectWorkerWEE2,sqlProjectWorkerWEE3,
                //考勤长度修改
                sqlEventWorker,
                sqlCorpId,sqlProject,sqlCorp,sqlTeam,
                TsqlCantDelete,sqlModify
            };
            // Appended last so the procedure is recreated after the isUpdate and projectIsUpdate
            // columns it writes have been added. SQL Server rejects a CREATE PROCEDURE that
            // updates a missing column of an existing table. The procedure updates the TEmployee
            // and QProjectWorker rows for @EmpID, sets both flags to 1, stores PhotoName as EmpID
            // plus '.png' and returns 99.
            lstSqlText.Add(sqlProjectWorker2);
            foreach (string sqlText in lstSqlText)
            {
                // The try covers one script at a time: a failed script is logged with a
                // CheckDataTable: prefix and the loop moves on to the next one.
                try
                {
                    DAL.SQLHelper.ExecuteSqlWithGo(sqlText);
                }
                catch (Exception ex)
                {
                    UploadLog.SetLog("CheckDataTable:" + ex.Message);
                }
            }
        }
    }
}
