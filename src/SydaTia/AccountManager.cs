using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Timers;
using System.Windows;
using NLog;

namespace SydaTia
{
    /// <summary>
    /// AccountInfo 实体类
    /// </summary>
    public class AccountInfo
    {
        /// <summary>
        /// 账号名. 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 最后尝试登陆时间
        /// </summary>
        public DateTime LastTryTime { get; set; }

        /// <summary>
        /// 尝试登陆次数
        /// </summary>
        public int Times{get;set;}
    }

    /// <summary>
    /// 以文本形式存储账号
    /// </summary>
    public class AccountManager
    {
        NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Relative name; Init combines it with BrisaLinInitTask.AppPath.
        /// </summary>
        private const string _fileName = "account.txt";
        /// <summary>
        /// Static, so all instances share one file; Init must run before any other member reads or
        /// writes it.
        /// </summary>
        private static string filePath;
        /// <summary>
        /// 定期清除 180 秒内未再尝试的账号
        /// </summary>
        private static System.Timers.Timer _timer;
        /// <summary>
        /// 定时清除与登录尝试不同时读写账号文件
        /// </summary>
        private static readonly object _fileLock = new object();
        public AccountManager() 
        {
        }
        /// <summary>
        /// 用来给外部初始化 
        /// </summary>
        public void Init()
        {
            _logger = LogManager.GetCurrentClassLogger();
            filePath = Path.Combine(BrisaLinInitTask.AppPath, _fileName);
            try
            {
                // First run only (no file yet): reset settings and store the UI culture in lower
                // case, e.g. "zh-CN" becomes "zh-cn".
                if (!File.Exists(filePath))
                {
                    Properties.Settings.Default.Reset();
                    Properties.Settings.Default.Culture = System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower();

                    Properties.Settings.Default.Save();
                    // Disposed at once so the handle does not block later reads and writes.
                    File.Create(filePath).Dispose();
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex, "Error in AccountManager.Init()");
            }

            // The timer is static and created once, so calling Init again adds no second handler.
            if (_timer == null)
            {
                // Checks every 30 s and keeps entries for 180 s, so an unused entry can live for
                // up to about 210 s.
                _timer = new System.Timers.Timer(30000);
                _timer.Elapsed += _timer_Elapsed;
                _timer.Start();
            }
        }
        /// <summary>
        /// 从文档中获取到账号列表 
        /// </summary>
        /// <returns></returns>
        private List<AccountInfo> GetAllAccountsFromFile()
        {
            List<AccountInfo> list = new List<AccountInfo>();
            using (StreamReader reader = new StreamReader(filePath))
            {
                string line = null;
                while ((line = reader.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        // Line format is name, tab, LastTryTime, tab, count. Lines with another
                        // field count are skipped; a bad date or number throws and ends the whole
                        // read.
                        string[] arrayInfo = line.Split('\t');
                        if (arrayInfo.Length == 3)
                        {
                            AccountInfo info = new AccountInfo()
                            {
                                Name = arrayInfo[0],
                                LastTryTime= DateTime.Parse(arrayInfo[1]),
                                Times = int.Parse(arrayInfo[2])
                            };
                            list.Add(info);
                        }
                    }
                }
            }
            return list;
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = (System.Timers.Timer)sender;
            // Stopped while working and restarted in finally, so elapsed events never overlap.
            timer.Stop();
            try
            {
                lock (_fileLock)
                {
                    if (!File.Exists(filePath))
                    {
                        File.Create(filePath).Dispose();
                    }
                    List<AccountInfo> list = GetAllAccountsFromFile();
                    List<AccountInfo> listNew = new List<AccountInfo>();
                    foreach(AccountInfo info in list)
                    {
                        TimeSpan ts = DateTime.Now.Subtract(info.LastTryTime);
                        // Keep only entries tried within the last 180 s.
                        if (ts.TotalSeconds < 180)
                        {
                            listNew.Add(info);
                        }
                    }
                    // Rewrite the file only when something was removed.
                    if (listNew.Count != list.Count)
                    {
                        WriteAccountsIntoFile(listNew);
                    }
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex, "Error in AccountManager._timer_Elapsed()");
            }
            finally {
                timer.Start();
            }
        }

        /// <summary>
        /// 增加记录在账户黑名单验证模式下 
        /// </summary>
        /// <param name="accountID"></param>
        /// <returns>账号是否允许尝试登陆 </returns>
        public bool AddAccount(string accountID)
        {
            lock (_fileLock)
            {
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                }
                try
                {

                    List<AccountInfo> list = GetAllAccountsFromFile();

                    // Names match ignoring case; the first match wins.
                    AccountInfo info = list.Where(a => a.Name.Equals(accountID, System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (info == null)
                    {
                        // New account: appended with count 1 and the current time.
                        string lineToSave = string.Format("{0}\t{1}\t{2}", accountID, DateTime.Now.ToString(),1);
                        using (StreamWriter writer = new StreamWriter(filePath, true))
                        {
                            writer.WriteLine(lineToSave);
                        }
                    }
                    else
                    {
                        // After 3 tries, further tries are refused until 180 s after the last one;
                        // a refused try changes neither the time nor the count.
                        if (info.Times >= 3)
                        {
                            TimeSpan ts = DateTime.Now.Subtract(info.LastTryTime);
                            if (ts.TotalSeconds < 180)
                            {
                                return false;
                            }
                        }
                        // The count is never reset here, so once past 3 a single try is allowed
                        // each time 180 s have passed; only the timer's removal starts the count
                        // again.
                        info.Times++;
                        info.LastTryTime = DateTime.Now;
                        WriteAccountsIntoFile(list);
                    }
                }
                catch (System.Exception ex)
                {
                    _logger.Error(ex, "Error in AccountManager.AddAccount()");
                }
                // Also true when reading or writing failed, so a file error does not refuse the
                // login.
                return true;
            }
        }

        /// <summary>
        /// Writes the accounts into file. 
        /// </summary>
        /// <param name="accounts">The accounts.</param>
        private void WriteAccountsIntoFile(List<AccountInfo> accounts)
        {
            File.WriteAllText(filePath, string.Empty);
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                foreach(var account in accounts)
                {
                    // The time is written with the current culture's ToString and read back by
                    // DateTime.Parse; both sides must use the same culture and format.
                    string lineToSave = string.Format("{0}\t{1}\t{2}", account.Name, account.LastTryTime.ToString(),account.Times);
                    writer.WriteLine(lineToSave);
                }
            }
        }
        /// <summary>
        /// 通过ID匹配黑名单 
        /// </summary>
        /// <param name="accountID">The account ID.</param>
        /// <returns></returns>
        public AccountInfo GetAccountByID(string accountID)
        {
            List<AccountInfo> list = GetAllAccountsFromFile();
            // Returns null when no name matches, ignoring case.
            return list.Where(a => a.Name.Equals(accountID, System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }
        /// <summary>
        /// 返回所有黑名单账户 
        /// </summary>
        /// <returns>List Of string.</returns>
        public List<string> GetDisabledAccounts()
        {
            // Every name in the file, whether or not it has reached the try limit.
            List<AccountInfo> list = GetAllAccountsFromFile();
            List<string> newList = new List<string>();
            foreach(AccountInfo info in list)
            {
                newList.Add(info.Name);
            }
            return newList;
        }
    }
}
