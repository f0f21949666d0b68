/*
 * Runs the client's data layer against the running server from ServerFixture: the DataCache
 * loaders and their logged events, DynamicDataProvider's lists, QueryDictionary and Post. The
 * constructor routes DataCache's static LogHandler into this instance's list, and Log joins the
 * event types into one string such as "Start Success Finish". Because xUnit makes a new instance
 * for each test, each test starts with an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using PAY.Client.Data;
using PAY.Client.Models;
using PAY.Client.Utils;
using Xunit;

namespace PAY.Client.Tests
{
    /// <summary>
    /// DataRequest, DataCache and DynamicDataProvider against the server stand-in.
    /// </summary>
    public class DataRequestTests : IClassFixture<ServerFixture>
    {
        private readonly List<LoadingEvent> _events = new List<LoadingEvent>();

        public DataRequestTests()
        {
            DataCache.LogHandler = _events.Add;
        }

        private string Log()
        {
            return string.Join(" ", _events.Select(e => e.Type));
        }

        [Fact]
        public void Loaders_log_Start_Success_Finish_and_return_the_table()
        {
            foreach (var load in new Func<object, DataTable>[] { DataCache.LoadRole, DataCache.LoadOrganization, DataCache.LoadUser, DataCache.LoadClient })
            {
                // Cleared for each loader so that the assertion sees only that one load's events.
                _events.Clear();
                Assert.NotNull(load(null));
                Assert.Equal("Start Success Finish", Log());
            }
            // These checks come after the loop, so they rely on the loaders having kept their
            // tables in DataCache.Role and DataCache.User.
            Assert.Contains("AddRole", (string)DataCache.Role.Rows[0]["PERMISSION"]);
            Assert.Equal("admin", DataCache.User.Rows[0]["ACCOUNT"]);
        }

        [Fact]
        public void Loaders_log_Failed_and_return_null_when_the_server_is_down()
        {
            // Constant.BaseUrl is shared, so it is changed only inside try and restored in
            // finally; if it were left changed, every later test would fail.
            var url = Constant.BaseUrl;
            Constant.BaseUrl = "http://127.0.0.1:" + ServerFixture.FreePort();
            try
            {
                Assert.Null(DataCache.LoadRole());
                Assert.Equal("Start Failed Finish", Log());
            }
            finally
            {
                Constant.BaseUrl = url;
            }
        }

        [Fact]
        public void DynamicDataProvider_reuses_the_cached_table_and_puts_the_placeholder_first()
        {
            DataCache.LoadRole();
            // The edit exists only in the cached table, so the Cache = true provider can show it
            // only by reusing that table; the default provider must not show it.
            DataCache.Role.Rows[0]["NAME"] = "缓存的角色";
            var roles = new DynamicDataProvider { Cache = true, Optional = true }.Role;
            Assert.Equal(new[] { Language.Get("Lang.None"), "缓存的角色" }, roles.Select(r => r.Name));
            Assert.Equal(0, roles[0].Id);
            Assert.NotEqual("缓存的角色", new DynamicDataProvider().Role[0].Name);
        }

        [Fact]
        public void DynamicDataProvider_gives_each_customer_the_phone_that_the_customer_picker_searches()
        {
            // The result is ignored; Single then fails unless exactly one customer has the account
            // phone-a.
            DataRequest.Post<long?>("/customer/add", "{\"Account\":\"phone-a\",\"Name\":\"有电话的客户\",\"Phone\":\"13800001111\",\"Status\":1}");
            Assert.Equal("13800001111", new DynamicDataProvider().Client.Single(c => c.Account == "phone-a").MobilePhone);
        }

        [Fact]
        public void LoadBankAccount_groups_the_accounts_by_currency()
        {
            var cny = ((JArray)DataCache.LoadBankAccount()["CNY"]).ToObject<List<Dictionary<string, object>>>();
            Assert.Equal(new[] { "bank", "accountname", "account" }, cny[0].Keys);
            Assert.All(cny[0].Values, Assert.NotNull);
            Assert.Equal("Start Success Finish", Log());
        }

        [Fact]
        public void QueryDictionary_without_a_row_gives_every_column_as_null()
        {
            // No role has id -1, but the server reads the column names before any row, so
            // QueryDictionary still keys them, upper-cased, with null values.
            var row = DataRequest.QueryDictionary("select t.id, t.name from t_role t where t.id = ?", -1);
            Assert.Equal(new[] { "ID", "NAME" }, row.Keys);
            Assert.All(row.Values, Assert.Null);
        }

        [Fact]
        public void Post_refused_by_the_server_gives_status_error_and_its_message()
        {
            // The server catches the failed login and still answers with status error and the
            // exception message, so Post returns them in the Result instead of throwing.
            var result = DataRequest.Post<LoginSettingModel>("/login", "{\"Account\":\"admin\",\"Password\":\"wrong\"}");
            Assert.Equal("error", result.Status);
            Assert.Equal("账号或密码错误", result.Message);
        }
    }
}
