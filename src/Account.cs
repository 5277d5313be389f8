/*
 * Keeps local operator accounts as name=password lines in a text file next to the executable and
 * tracks who is logged in. Login and ChangePassword both re-read the whole file through load, so
 * edits to the file take effect without a restart. ChangePassword needs a prior successful Login,
 * because it reads Current.name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 本地操作员
    /// </summary>
    public class LocalAccount
    {
        public string name;
        public string password;
    }

    /// <summary>
    /// 本地操作员账户，存放在程序目录下的LocalUsers.txt中，每行"用户名=密码"
    /// </summary>
    public class Account
    {
        public const string ACCOUNT_FILE_NAME = "LocalUsers.txt";

        /// <summary>
        /// 当前登录的操作员，未登录时为null
        /// </summary>
        public LocalAccount Current;

        private string accountFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ACCOUNT_FILE_NAME); }
        }

        /// <summary>
        /// Splits each line at its first '=', so a password may itself contain '='. For example,
        /// "op=a=b" gives eq 2, name "op" and password "a=b". Lines with no '=' or starting with
        /// '=' give eq ≤ 0 and are skipped. A missing file makes ReadAllLines throw.
        /// </summary>
        private List<LocalAccount> load()
        {
            List<LocalAccount> accounts = new List<LocalAccount>();
            foreach (string line in File.ReadAllLines(accountFilePath))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    accounts.Add(new LocalAccount { name = line.Substring(0, eq), password = line.Substring(eq + 1) });
                }
            }
            return accounts;
        }

        /// <summary>
        /// 核对用户名和密码，核对通过的用户成为当前用户
        /// </summary>
        public bool Login(string _name, string _password)
        {
            // Returns at the first line whose name and password both match exactly, compared
            // case-sensitively, so with duplicate names the earlier line wins. A failed attempt
            // leaves Current as it was.
            foreach (LocalAccount account in load())
            {
                if (account.name == _name && account.password == _password)
                {
                    Current = account;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 修改当前用户的密码并写回账户文件
        /// </summary>
        public void ChangePassword(string _password)
        {
            List<string> lines = new List<string>();
            foreach (LocalAccount account in load())
            {
                // Every loaded entry is written back, and each line whose name equals the current
                // user's gets the new password. Lines that load skipped are not written back.
                lines.Add(account.name + "=" + (account.name == Current.name ? _password : account.password));
            }
            File.WriteAllLines(accountFilePath, lines.ToArray());
            // Current is updated only after WriteAllLines returns, so an IO exception leaves it
            // matching the file.
            Current.password = _password;
        }
    }
}
