/*
 * Lets the user interface and service modules reach the controller without referencing it. Each
 * request is a public method that raises an event of its own delegate type. Before anything
 * subscribes, a request does nothing and yields 0, false, null or the enum's zero value, depending
 * on its return type. Every method copies the event to a local before testing it, so a handler
 * removed between the test and the call cannot cause a null invocation. When several handlers are
 * attached to a returning event, the multicast call returns the last handler's result.
 */
using System;
using System.Collections.Generic;
using MISAREN.Log;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;

namespace MISAREN.DCOM.ControlerInterface
{
    /// <summary>
    /// 控制接口：界面和各服务模块通过它向控制类(ctlDCOM)发出请求。每个请求是一个事件，
    /// 控制类注册处理函数；没有处理函数时请求返回默认值。
    /// </summary>
    public class CTLInterface
    {
        public event PublishMsgDgt DisplayMsgEvent;

        public void DisplayMsg(string _msg, LogLevel _logLevel)
        {
            // With no subscriber the message is dropped, not queued, so messages sent before the
            // display subscribes are never shown.
            PublishMsgDgt handler = DisplayMsgEvent;
            if (handler != null)
            {
                handler(_msg, _logLevel);
            }
        }


        public delegate int InitialDCOMSystemDgt();
        public event InitialDCOMSystemDgt InitialDCOMSystemEvent;

        /// <summary>
        /// Returns 0 when no handler is attached, so a caller cannot tell an unanswered request
        /// from a handler that returned 0. The same holds for every int request below.
        /// </summary>
        public int InitialDCOMSystem()
        {
            InitialDCOMSystemDgt handler = InitialDCOMSystemEvent;
            return handler != null ? handler() : default(int);
        }

        public delegate void ExeGCDgt();
        public event ExeGCDgt ExeGCEvent;

        public void ExeGC()
        {
            ExeGCDgt handler = ExeGCEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public delegate void OnLinkOKDgt();
        public event OnLinkOKDgt OnLinkOKEvent;

        /// <summary>
        /// OnLinkOK and OnLinkBroken only notify; they return nothing, so the caller gets no sign
        /// of whether a handler ran.
        /// </summary>
        public void OnLinkOK()
        {
            OnLinkOKDgt handler = OnLinkOKEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public delegate void OnLinkBrokenDgt();
        public event OnLinkBrokenDgt OnLinkBrokenEvent;

        public void OnLinkBroken()
        {
            OnLinkBrokenDgt handler = OnLinkBrokenEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public delegate int LogOffFromISCPDgt(bool _synch);
        public event LogOffFromISCPDgt LogOffFromISCPEvent;

        /// <summary>
        /// _synch is passed through unchanged; whether the call waits for the logoff to complete is
        /// decided by the handler.
        /// </summary>
        public int LogOffFromISCP(bool _synch)
        {
            LogOffFromISCPDgt handler = LogOffFromISCPEvent;
            return handler != null ? handler(_synch) : default(int);
        }

        public delegate int LoginToISCPDgt(string _userName, string _passWord, string _thumbprint);
        public event LoginToISCPDgt LoginToISCPEvent;

        /// <summary>
        /// Credentials and the thumbprint are forwarded as given, with no checks in this class.
        /// </summary>
        public int LoginToISCP(string _userName, string _passWord, string _thumbprint)
        {
            LoginToISCPDgt handler = LoginToISCPEvent;
            return handler != null ? handler(_userName, _passWord, _thumbprint) : default(int);
        }

        public delegate void ServiceTimeUpdateDgt();
        public event ServiceTimeUpdateDgt ServiceTimeUpdateEvent;

        public void ServiceTimeUpdate()
        {
            ServiceTimeUpdateDgt handler = ServiceTimeUpdateEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public delegate void UploadLogToISCPDgt(string _format, params object[] _list);
        public event UploadLogToISCPDgt UploadLogToISCPEvent;

        /// <summary>
        /// _list is passed on as the handler's params array itself, not wrapped as a single
        /// element. For example, UploadLogToISCP("{0}:{1}", a, b) reaches the handler as the format
        /// plus a two-element array.
        /// </summary>
        public void UploadLogToISCP(string _format, params object[] _list)
        {
            UploadLogToISCPDgt handler = UploadLogToISCPEvent;
            if (handler != null)
            {
                handler(_format, _list);
            }
        }

        public delegate RSERV_ERR_TYPE DownloadOutdatedFileDgt(DateTime _date, string _fileFullName, int _fileID);
        public event DownloadOutdatedFileDgt DownloadOutdatedFileEvent;

        /// <summary>
        /// Without a handler this returns default(RSERV_ERR_TYPE), the enum's zero value, as every
        /// RSERV_ERR_TYPE request here does. What that member means is defined by the enum.
        /// </summary>
        public RSERV_ERR_TYPE DownloadOutdatedFile(DateTime _date, string _fileFullName, int _fileID)
        {
            DownloadOutdatedFileDgt handler = DownloadOutdatedFileEvent;
            return handler != null ? handler(_date, _fileFullName, _fileID) : default(RSERV_ERR_TYPE);
        }

        public delegate int GetFileTransPercentDgt(int _fileID);
        public event GetFileTransPercentDgt GetFileTransPercentEvent;

        /// <summary>
        /// Returns 0 without a handler, the same value a handler would give for a transfer that has
        /// not started.
        /// </summary>
        public int GetFileTransPercent(int _fileID)
        {
            GetFileTransPercentDgt handler = GetFileTransPercentEvent;
            return handler != null ? handler(_fileID) : default(int);
        }

        public delegate RSERV_ERR_TYPE SnapshotFileStatusInfoDgt(out Dictionary<int, ISCPFileInfo> _fileStatusInfos);
        public event SnapshotFileStatusInfoDgt SnapshotFileStatusInfoEvent;

        /// <summary>
        /// The out parameter is set to null before the handler runs because C# requires it to be
        /// assigned on every path. With no handler the caller gets null together with the zero
        /// error value, so it must check the dictionary before use.
        /// </summary>
        public RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
        {
            SnapshotFileStatusInfoDgt handler = SnapshotFileStatusInfoEvent;
            _fileStatusInfos = null;
            return handler != null ? handler(out _fileStatusInfos) : default(RSERV_ERR_TYPE);
        }

        public delegate RSERV_ERR_TYPE DownloadManualDnldTypeFileDgt(int _fileID);
        public event DownloadManualDnldTypeFileDgt DownloadManualDnldTypeFileEvent;

        public RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileID)
        {
            DownloadManualDnldTypeFileDgt handler = DownloadManualDnldTypeFileEvent;
            return handler != null ? handler(_fileID) : default(RSERV_ERR_TYPE);
        }

        public delegate RSERV_ERR_TYPE DownloadConfigFileDgt();
        public event DownloadConfigFileDgt DownloadConfigFileEvent;

        public RSERV_ERR_TYPE DownloadConfigFile()
        {
            DownloadConfigFileDgt handler = DownloadConfigFileEvent;
            return handler != null ? handler() : default(RSERV_ERR_TYPE);
        }

        public delegate RSERV_ERR_TYPE GetBizFileListDgt(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo);
        public event GetBizFileListDgt GetBizFileListEvent;

        /// <summary>
        /// Uses the same out-parameter pattern as SnapshotFileStatusInfo, but this result for _date
        /// is keyed by string rather than by int file ID.
        /// </summary>
        public RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            GetBizFileListDgt handler = GetBizFileListEvent;
            _fileInfo = null;
            return handler != null ? handler(_date, out _fileInfo) : default(RSERV_ERR_TYPE);
        }

        public delegate string GetLSNumDgt(DCOM_DB_TYPE _dbType);
        public event GetLSNumDgt GetLSNumEvent;

        /// <summary>
        /// Returns null without a handler, so callers building text from the result must allow for
        /// it.
        /// </summary>
        public string GetLSNum(DCOM_DB_TYPE _dbType)
        {
            GetLSNumDgt handler = GetLSNumEvent;
            return handler != null ? handler(_dbType) : default(string);
        }

        public delegate int GetStoreFileDateCountDgt();
        public event GetStoreFileDateCountDgt GetStoreFileDateCountEvent;

        /// <summary>
        /// Returns 0 without a handler, which a caller can't tell from a configured count of zero.
        /// </summary>
        public int GetStoreFileDateCount()
        {
            GetStoreFileDateCountDgt handler = GetStoreFileDateCountEvent;
            return handler != null ? handler() : default(int);
        }

        public delegate Dictionary<string, EtyInstGroupInfo> GetInstFileDiresDgt();
        public event GetInstFileDiresDgt GetInstFileDiresEvent;

        /// <summary>
        /// Returns null without a handler. Otherwise the caller gets whatever dictionary instance
        /// the handler hands back.
        /// </summary>
        public Dictionary<string, EtyInstGroupInfo> GetInstFileDires()
        {
            GetInstFileDiresDgt handler = GetInstFileDiresEvent;
            return handler != null ? handler() : default(Dictionary<string, EtyInstGroupInfo>);
        }

        public delegate string GetBizFileBaseDirDgt();
        public event GetBizFileBaseDirDgt GetBizFileBaseDirEvent;

        public string GetBizFileBaseDir()
        {
            GetBizFileBaseDirDgt handler = GetBizFileBaseDirEvent;
            return handler != null ? handler() : default(string);
        }

        public delegate string GetAnnounceFileBaseDirDgt();
        public event GetAnnounceFileBaseDirDgt GetAnnounceFileBaseDirEvent;

        public string GetAnnounceFileBaseDir()
        {
            GetAnnounceFileBaseDirDgt handler = GetAnnounceFileBaseDirEvent;
            return handler != null ? handler() : default(string);
        }

        public delegate bool GetAutoDnlMDTypeFileDgt();
        public event GetAutoDnlMDTypeFileDgt GetAutoDnldMDTypeFileEvent;

        public bool GetAutoDnldMDTypeFile()
        {
            GetAutoDnlMDTypeFileDgt handler = GetAutoDnldMDTypeFileEvent;
            return handler != null ? handler() : default(bool);
        }

        public delegate int SetAutoDnldMDTypeFileDgt(bool _autoDnldMDTypeFile);
        public event SetAutoDnldMDTypeFileDgt SetAutoDnldMDTypeFileEvent;

        /// <summary>
        /// The int results of the Set requests carry no meaning in this class: they are whatever
        /// the handler returns, or 0 when none is attached.
        /// </summary>
        public int SetAutoDnldMDTypeFile(bool _autoDnldMDTypeFile)
        {
            SetAutoDnldMDTypeFileDgt handler = SetAutoDnldMDTypeFileEvent;
            return handler != null ? handler(_autoDnldMDTypeFile) : default(int);
        }

        public delegate int SetInstGroupInfoDgt(Dictionary<string, EtyInstGroupInfo> _groups);
        public event SetInstGroupInfoDgt SetInstGroupInfoEvent;

        public int SetInstGroupInfo(Dictionary<string, EtyInstGroupInfo> _groups)
        {
            SetInstGroupInfoDgt handler = SetInstGroupInfoEvent;
            return handler != null ? handler(_groups) : default(int);
        }

        public delegate int SetStoreFileDateCountDgt(int _dateCount);
        public event SetStoreFileDateCountDgt SetStoreFileDateCountEvent;

        public int SetStoreFileDateCount(int _dateCount)
        {
            SetStoreFileDateCountDgt handler = SetStoreFileDateCountEvent;
            return handler != null ? handler(_dateCount) : default(int);
        }

        public delegate int SetBizFileBaseDirDgt(string _fileDir);
        public event SetBizFileBaseDirDgt SetBizFileBaseDirEvent;

        public int SetBizFileBaseDir(string _fileDir)
        {
            SetBizFileBaseDirDgt handler = SetBizFileBaseDirEvent;
            return handler != null ? handler(_fileDir) : default(int);
        }

        public delegate int SetAnnounceFileBaseDirDgt(string _fileDir);
        public event SetAnnounceFileBaseDirDgt SetAnnounceFileBaseDirEvent;

        public int SetAnnounceFileBaseDir(string _fileDir)
        {
            SetAnnounceFileBaseDirDgt handler = SetAnnounceFileBaseDirEvent;
            return handler != null ? handler(_fileDir) : default(int);
        }

        public delegate int SaveConfigDgt();
        public event SaveConfigDgt SaveConfigEvent;

        /// <summary>
        /// Only forwards the request; writing the file happens in the handler.
        /// </summary>
        public int SaveConfig()
        {
            SaveConfigDgt handler = SaveConfigEvent;
            return handler != null ? handler() : default(int);
        }

        public delegate string GetAutoUploadFileDirDgt();
        public event GetAutoUploadFileDirDgt GetAutoUploadFileDirEvent;

        public string GetAutoUploadFileDir()
        {
            GetAutoUploadFileDirDgt handler = GetAutoUploadFileDirEvent;
            return handler != null ? handler() : default(string);
        }

        public delegate int SetAutoUploadFileDirDgt(string _fileDir);
        public event SetAutoUploadFileDirDgt SetAutoUploadFileDirEvent;

        public int SetAutoUploadFileDir(string _fileDir)
        {
            SetAutoUploadFileDirDgt handler = SetAutoUploadFileDirEvent;
            return handler != null ? handler(_fileDir) : default(int);
        }

        public delegate string GetISTUploadFileDirDgt();
        public event GetISTUploadFileDirDgt GetISTUploadFileDirEvent;

        public string GetISTUploadFileDir()
        {
            GetISTUploadFileDirDgt handler = GetISTUploadFileDirEvent;
            return handler != null ? handler() : default(string);
        }

        public delegate int SetISTUploadFileDirDgt(string _fileDir);
        public event SetISTUploadFileDirDgt SetISTUploadFileDirEvent;

        public int SetISTUploadFileDir(string _fileDir)
        {
            SetISTUploadFileDirDgt handler = SetISTUploadFileDirEvent;
            return handler != null ? handler(_fileDir) : default(int);
        }

        public delegate bool GetAutoBackupDgt();
        public event GetAutoBackupDgt GetAutoBackupEvent;

        public bool GetAutoBackup()
        {
            GetAutoBackupDgt handler = GetAutoBackupEvent;
            return handler != null ? handler() : default(bool);
        }

        public delegate bool SetAutoBackupDgt(bool _autoBackup);
        public event SetAutoBackupDgt SetAutoBackupEvent;

        /// <summary>
        /// Unlike most Set requests here, this returns bool, and false when no handler is attached.
        /// </summary>
        public bool SetAutoBackup(bool _autoBackup)
        {
            SetAutoBackupDgt handler = SetAutoBackupEvent;
            return handler != null ? handler(_autoBackup) : default(bool);
        }

        public delegate bool GetUseEKeyDgt();
        public event GetUseEKeyDgt GetUseEKeyEvent;

        public bool GetUseEKey()
        {
            GetUseEKeyDgt handler = GetUseEKeyEvent;
            return handler != null ? handler() : default(bool);
        }

        public delegate bool SetUseEKeyDgt(bool _useEKey);
        public event SetUseEKeyDgt SetUseEKeyEvent;

        /// <summary>
        /// Like SetAutoBackup, returns bool, so a missing handler reads as false.
        /// </summary>
        public bool SetUseEKey(bool _useEKey)
        {
            SetUseEKeyDgt handler = SetUseEKeyEvent;
            return handler != null ? handler(_useEKey) : default(bool);
        }

        public delegate List<string> GetServerAddressDgt();
        public event GetServerAddressDgt GetServerAddressEvent;

        public List<string> GetServerAddress()
        {
            GetServerAddressDgt handler = GetServerAddressEvent;
            return handler != null ? handler() : default(List<string>);
        }

        public delegate int GetRecvRateDgt();
        public event GetRecvRateDgt GetRecvRateEvent;

        public int GetRecvRate()
        {
            GetRecvRateDgt handler = GetRecvRateEvent;
            return handler != null ? handler() : default(int);
        }

        public delegate int GetSendRateDgt();
        public event GetSendRateDgt GetSendRateEvent;

        public int GetSendRate()
        {
            GetSendRateDgt handler = GetSendRateEvent;
            return handler != null ? handler() : default(int);
        }

        public delegate void SetRecvRateDgt(int _recvRate);
        public event SetRecvRateDgt SetRecvRateEvent;

        /// <summary>
        /// The rate setters, SetIsLogXMLData and SetServerAddress return nothing, so without a
        /// handler the new value is discarded silently.
        /// </summary>
        public void SetRecvRate(int _recvRate)
        {
            SetRecvRateDgt handler = SetRecvRateEvent;
            if (handler != null)
            {
                handler(_recvRate);
            }
        }

        public delegate void SetSendRateDgt(int _sendRate);
        public event SetSendRateDgt SetSendRateEvent;

        public void SetSendRate(int _sendRate)
        {
            SetSendRateDgt handler = SetSendRateEvent;
            if (handler != null)
            {
                handler(_sendRate);
            }
        }

        public delegate void SetIsLogXMLDataDgt(bool _isLogXMLData);
        public event SetIsLogXMLDataDgt SetIsLogXMLDataEvent;

        public void SetIsLogXMLData(bool _isLogXMLData)
        {
            SetIsLogXMLDataDgt handler = SetIsLogXMLDataEvent;
            if (handler != null)
            {
                handler(_isLogXMLData);
            }
        }

        public delegate void SetServerAddressDgt(List<string> _ipAddress);
        public event SetServerAddressDgt SetServerAddressEvent;

        /// <summary>
        /// The list reference is forwarded as is; a handler that stores it shares one list with the
        /// caller.
        /// </summary>
        public void SetServerAddress(List<string> _ipAddress)
        {
            SetServerAddressDgt handler = SetServerAddressEvent;
            if (handler != null)
            {
                handler(_ipAddress);
            }
        }

        public delegate void DownloadAuthListFileOKDgt();
        public event DownloadAuthListFileOKDgt DownloadAuthListFileOKEvent;

        /// <summary>
        /// DownloadAuthListFileOK and DownloadConfigFileOK are completion notices that carry no
        /// data; any follow-up work is up to the subscribers.
        /// </summary>
        public void DownloadAuthListFileOK()
        {
            DownloadAuthListFileOKDgt handler = DownloadAuthListFileOKEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public delegate void DownloadConfigFileOKDgt();
        public event DownloadConfigFileOKDgt DownloadConfigFileOKEvent;

        public void DownloadConfigFileOK()
        {
            DownloadConfigFileOKDgt handler = DownloadConfigFileOKEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public delegate bool GetIsLogXMLDataDgt();
        public event GetIsLogXMLDataDgt GetIsLogXMLDataEvent;

        /// <summary>
        /// Returns false without a handler, the same as a configured false.
        /// </summary>
        public bool GetIsLogXMLData()
        {
            GetIsLogXMLDataDgt handler = GetIsLogXMLDataEvent;
            return handler != null ? handler() : default(bool);
        }

        public delegate List<EtyXMLSTRMUIUser> GetXMLStrmUIUserDgt();
        public event GetXMLStrmUIUserDgt GetXMLStrmUIUserEvent;

        /// <summary>
        /// Returns null when no handler is attached, not an empty list.
        /// </summary>
        public List<EtyXMLSTRMUIUser> GetXMLStrmUIUser()
        {
            GetXMLStrmUIUserDgt handler = GetXMLStrmUIUserEvent;
            return handler != null ? handler() : default(List<EtyXMLSTRMUIUser>);
        }

        public delegate void SetXMLStrmUIUserInfoDgt(List<EtyXMLSTRMUIUser> _users);
        public event SetXMLStrmUIUserInfoDgt SetXMLStrmUIUserInfoEvent;

        /// <summary>
        /// Passes the caller's list to the handler as is, without copying it or checking it.
        /// </summary>
        public void SetXMLStrmUIUserInfo(List<EtyXMLSTRMUIUser> _users)
        {
            SetXMLStrmUIUserInfoDgt handler = SetXMLStrmUIUserInfoEvent;
            if (handler != null)
            {
                handler(_users);
            }
        }
    }
}
