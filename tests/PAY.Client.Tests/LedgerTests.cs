/*
 * Posts recharges, cash-outs and transfers to the server as serialized anonymous objects and reads
 * the results back with raw SQL. The server matches property names to columns ignoring case and
 * underscores, so AccountId fills account_id. Balance and LedgerType each fetch one value through
 * QueryDictionary, whose keys are upper-cased column names.
 */
using Newtonsoft.Json;
using PAY.Client.Utils;
using Xunit;

namespace PAY.Client.Tests
{
    /// <summary>
    /// Recharge records, cash-outs and transfers as the input view models post them, read back
    /// through the ledger list's filters.
    /// </summary>
    public class LedgerTests : IClassFixture<ServerFixture>
    {
        private static Result<long?> Post(string path, object body)
        {
            return DataRequest.Post<long?>(path, JsonConvert.SerializeObject(body), 60000, true);
        }

        private static decimal Balance(long? id)
        {
            return Converter.Convert<decimal>(DataRequest.QueryDictionary("select t.balance from t_account t where t.id = ?", id)["BALANCE"]);
        }

        private static object LedgerType(long? accountId, string amount)
        {
            // The server stores ledger amounts as positive values, so the same amount finds both
            // sides of a transfer; the account id tells them apart.
            return DataRequest.QueryDictionary("select t.transaction_type from t_transaction_history t where 1 = 1 and t.account_id = ? and t.amount = ?", accountId, amount)["TRANSACTION_TYPE"];
        }

        [Fact]
        public void Records_post_their_amount_to_the_account_and_the_ledger_and_a_cash_out_past_the_balance_is_refused()
        {
            var payer = Post("/customer/add", new { Account = "ledger-a", Name = "付款客户", Status = 1 }).Data;
            var payee = Post("/customer/add", new { Account = "ledger-b", Name = "收款客户", Status = 1 }).Data;

            // A null Id is left out on insert; the receipt then posts +100 with type 4, the
            // server's offline recharge.
            Assert.Equal("success", Post("/recharge/add", new { Id = (int?)null, AccountId = payer, Amount = 100m, Currency = "CNY" }).Status);
            Assert.Equal(100m, Balance(payer));
            Assert.Equal(4L, LedgerType(payer, "100"));

            // 100.5 exceeds the balance of 100, so the ledger step fails inside the transaction,
            // and the rollback also removes the cash-out row that was just inserted.
            Assert.Equal("余额不足", Post("/cashOut/add", new { Id = (long?)null, AccountId = payer, Amount = 100.5m, Currency = "CNY" }).Message);
            Assert.Equal(0, Converter.Convert<int>(DataRequest.QueryDictionary("select count(*) as total_Count from t_cash_out t where t.account_id = ?", payer)["TOTAL_COUNT"]));
            Assert.Equal(100m, Balance(payer));

            // The payer's side is written as type 3 (transfer out) and the payee's as type 5
            // (transfer in).
            Assert.Equal("success", Post("/transfer", new { FromAccount = "ledger-a", ToAccount = "ledger-b", Amount = 30m, ReferenceNo = "T1" }).Status);
            Assert.Equal(3L, LedgerType(payer, "30"));
            Assert.Equal(5L, LedgerType(payee, "30"));
            Assert.Equal("error", Post("/customer/add", new { Account = "ledger-a", Name = "重复账号" }).Status);
        }

        [Fact]
        public void Changing_the_amount_of_a_cash_out_reverses_the_old_posting()
        {
            var customer = Post("/customer/add", new { Account = "ledger-c", Name = "客户", Status = 1 }).Data;
            Post("/recharge/add", new { AccountId = customer, Amount = 50m });
            var cashOut = Post("/cashOut/add", new { AccountId = customer, Amount = 20m }).Data;
            Assert.Equal(30m, Balance(customer));

            // The amount changed, so the old 20 is reversed (30 + 20 = 50) and then 45 is posted
            // (50 - 45 = 5).
            Assert.Equal("success", Post("/cashOut/update", new { Id = cashOut, AccountId = customer, Amount = 45m }).Status);
            Assert.Equal(5m, Balance(customer));
            // Reversing 45 gives 50, and 50 - 60 is below zero, so the update fails and the
            // rollback keeps the row at 45 and the balance at 5.
            Assert.Equal("余额不足", Post("/cashOut/update", new { Id = cashOut, AccountId = customer, Amount = 60m }).Message);
            Assert.Equal(5m, Balance(customer));
        }
    }
}
