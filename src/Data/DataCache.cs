/*
 * Holds process-wide caches of reference data in static properties: role, organization, user and
 * account tables from SQL queries, plus a bank-account dictionary from an HTTP post. Load queues
 * the four table loaders on the thread pool and returns at once, so each property stays null until
 * its loader finishes; callers that need data sooner call the loader directly. Each loader reports
 * Start, then Success or Failed, then Finish with elapsed milliseconds through LogHandler. A
 * failed table load leaves its property unchanged and returns null, whereas the bank-account
 * loader stores an empty dictionary on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading;
using PAY.Client.Utils;

namespace PAY.Client.Data
{
    public class DataCache
    {
        /// <summary>
        /// Optional listener for loading progress; Info skips the call when this is null.
        /// </summary>
        public static Action<LoadingEvent> LogHandler { get; set; }

        /// <summary>
        /// Assigned by LoadRole only when its query succeeds; null until then.
        /// </summary>
        public static DataTable Role { get; private set; }

        public static DataTable Organization { get; private set; }

        public static DataTable User { get; private set; }

        public static DataTable Client { get; private set; }

        // 银行账号
        public static Dictionary<string, object> BankAccountDic { get; private set; }

        /// <summary>
        /// The four loaders run concurrently within the thread limits set below, in no fixed order.
        /// </summary>
        public static void Load()
        {
            // These limits apply to the whole process pool, so they also bound any other work
            // queued on it afterwards.
            ThreadPool.SetMinThreads(1, 1);
            ThreadPool.SetMaxThreads(3, 3);

            ThreadPool.QueueUserWorkItem(new WaitCallback((object state) => LoadRole()));
            ThreadPool.QueueUserWorkItem(new WaitCallback((object state) => LoadOrganization()));
            ThreadPool.QueueUserWorkItem(new WaitCallback((object state) => LoadUser()));
            ThreadPool.QueueUserWorkItem(new WaitCallback((object state) => LoadClient()));

            // Printed as soon as the work items are queued, not when loading ends.
            Console.WriteLine("主线程结束！");
        }

        #region 事件日志

        /// <summary>
        /// Forwards an event to LogHandler, ignoring a null event or a missing handler.
        /// </summary>
        private static void Info(LoadingEvent e)
        {
            if (LogHandler != null && e != null)
            {
                LogHandler(e);
            }
        }

        #endregion

        #region 角色

        /// <summary>
        /// The state parameter fits the WaitCallback shape and is not read.
        /// </summary>
        public static DataTable LoadRole(object state = null)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            string eventName = Language.Get("Lang.Role");
            string sqlCmd = @"
            select t.id,
                    t.name,
                    t.description,
                    t.permission,
                    t.create_user,
                    t.create_date,
                    t.modify_user,
                    t.modify_date,
                    t.status
                from t_role t where status = 1
            ";

            // Start is raised before the query. Finish is raised from the finally block after
            // Success or Failed.
            Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Start));

            try
            {
                // Role is assigned only when the query returns; if it throws, the previous table,
                // possibly null, stays in place.
                Role = DataRequest.Query(sqlCmd, DataColumnUtils.IsSelectedDefaultFalse);

                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Success));
                return Role;
            }
            catch (Exception e)
            {
                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Failed, e.Message));
                // On failure the caller gets null, and the error text reaches only LogHandler.
                return null;
            }
            finally
            {
                stopwatch.Stop();
                // The elapsed time covers the query and the event callbacks before it, in
                // milliseconds.
                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Finish, stopwatch.ElapsedMilliseconds));
            }
        }

        #endregion

        #region 所属机构

        /// <summary>
        /// Same pattern as LoadRole, limited to organizations with status 1 and stored in
        /// Organization.
        /// </summary>
        public static DataTable LoadOrganization(object state = null)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            string eventName = Language.Get("Lang.Organization");
            string sqlCmd = @"
                select t.id,
                        t.name,
                        t.alias,
                        t.type,
                        t.address,
                        t.contact,
                        t.phone,
                        t.create_user,
                        t.create_date,
                        t.modify_user,
                        t.modify_date,
                        t.status,
                        t.memo
                    from t_organization t
                    where t.status = 1
            ";

            Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Start));

            try
            {
                Organization = DataRequest.Query(sqlCmd, DataColumnUtils.IsSelectedDefaultFalse);

                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Success));
                return Organization;
            }
            catch (Exception e)
            {
                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Failed, e.Message));
                return null;
            }
            finally
            {
                stopwatch.Stop();
                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Finish, stopwatch.ElapsedMilliseconds));
            }
        }

        #endregion

        /// <summary>
        /// Same pattern as LoadRole, but it loads every user regardless of status, highest id
        /// first.
        /// </summary>
        public static DataTable LoadUser(object state = null)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            string eventName = Language.Get("Lang.User");
            string sqlCmd = @"select
                            u.id,
                            u.account,
                            u.name,
                            u.create_date
                            from t_user u
                            order by u.id desc
                            ";

            Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Start));

            try
            {
                User = DataRequest.Query(sqlCmd, DataColumnUtils.IsSelectedDefaultFalse);

                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Success));
                return User;
            }
            catch (Exception e)
            {
                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Failed, e.Message));
                return null;
            }
            finally
            {
                stopwatch.Stop();
                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Finish, stopwatch.ElapsedMilliseconds));
            }
        }

        #region 客户
        public static DataTable LoadClient(object state = null)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            string eventName = Language.Get("Lang.Client");
            // The decode takes the last five characters of the account and maps each listed suffix
            // to a wallet label in the AccountType column. Any other account gets the final,
            // default label.
            string sqlCmd = @"SELECT t.id,
                         t.account,
                         t.name,
                         decode(substr(t.account,-5),'ssend', '海外仓发货费专项钱包', 'orage','仓储费专项钱包','zzeub','专款专用钱包','nsure','保险费专项钱包','_1103','1103专项钱包','erate','操作费钱包','主钱包') as AccountType,
                         t.memo,
                         t.balance,
                         t.manager_name,
                         t.email,
                         t.phone
                         FROM T_ACCOUNT t 
                         
                         ORDER BY t.ID DESC
                        ";

            Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Start));

            try
            {
                Client = DataRequest.Query(sqlCmd, DataColumnUtils.IsSelectedDefaultFalse);

                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Success));
                return Client;
            }
            catch (Exception e)
            {
                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Failed, e.Message));
                return null;
            }
            finally
            {
                stopwatch.Stop();
                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Finish, stopwatch.ElapsedMilliseconds));
            }
        }
        #endregion

        #region 银行账号
        /// <summary>
        /// Not among the loaders queued by Load; DynamicDataProvider.BankAccount calls it when no
        /// cached dictionary is used.
        /// </summary>
        public static Dictionary<string, object> LoadBankAccount(object state=null)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            string eventName = Language.Get("Lang.BankAccount");

            Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Start));

            try
            {
                // Posts an empty body to the endpoint; the response carries Status, Message and
                // Data.
                var result = DataRequest.Post<Dictionary<string, object>>("/recharge/apply/findAllBankAccount", "", 60000, true);

                // Only the exact status string success counts. Any other status is reported as
                // Failed with the server's message.
                if (result.Status == "success")
                {
                    Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Success));
                    BankAccountDic = result.Data;
                    return BankAccountDic;
                }
                else
                {
                    Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Failed, result.Message));
                    // On failure an empty dictionary is stored instead of null, so a later cached
                    // lookup reuses it and does not call this loader again.
                    BankAccountDic = new Dictionary<string, object>();
                    return BankAccountDic;
                }
            }
            catch (Exception e)
            {
                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Failed, e.Message));
                BankAccountDic = new Dictionary<string, object>();
                return BankAccountDic;
            }
            finally
            {
                stopwatch.Stop();
                Info(new LoadingEvent(eventName, LoadingEvent.LoadingEventType.Finish, stopwatch.ElapsedMilliseconds));
            }
        }
        #endregion

    }
}
