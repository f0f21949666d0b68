// Stand-in for the real back-office server and its Oracle database, which can't be had: a plain
// minimal API over a SQLite file, bound to 127.0.0.1 only, that lets the client's code run.
// dotnet run --project stubs/server -- --urls http://127.0.0.1:5080 <sqlite-file> <admin-password>
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using PAY.Server;

var positional = new List<string>();
for (var i = 0; i < args.Length; i++)
{
    if (!args[i].StartsWith("--"))
    {
        positional.Add(args[i]);
    }
    else if (!args[i].Contains('='))
    {
        i++;
    }
}
if (positional.Count != 2)
{
    Console.Error.WriteLine("usage: PAY.Server --urls http://127.0.0.1:5080 <sqlite-file> <admin-password>");
    return 1;
}
var connectionString = new SqliteConnectionStringBuilder { DataSource = positional[0] }.ToString();

using (var db = Open())
{
    if (Scalar(db, "select count(*) from sqlite_master where name = 't_role'") is 0L)
    {
        Exec(db, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
        Insert(db, "t_user", new() { ["account"] = "admin", ["name"] = "管理员", ["password"] = Hash(positional[1]), ["organization_id"] = 1L, ["role_id"] = 1L }, "system");
    }
}

var builder = WebApplication.CreateBuilder(args);
var port = new Uri((builder.Configuration["urls"] ?? "http://127.0.0.1:5080").Split(';')[0]).Port;
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
var app = builder.Build();

Post("/query", (body, user, db) =>
{
    using var cmd = Command(db, OracleSql.Rewrite(Str(body, "sql") ?? ""), (Prop(body, "args") as JsonArray ?? new JsonArray()).Select(Value).ToArray());
    using var reader = cmd.ExecuteReader();
    var columns = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetName(i).ToUpperInvariant()).ToArray();
    var rows = new List<object?[]>();
    while (reader.Read())
    {
        rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToArray());
    }
    return new { columns, rows };
});

Post("/login", (body, user, db) => Row(db, @"select u.id as Id, u.account as Account, u.name as Name, r.permission as Permission
    from t_user u left join t_role r on r.id = u.role_id where u.account = ?1 and u.password = ?2 and u.status = 1",
    Str(body, "Account"), Hash(Str(body, "Password") ?? "")) ?? throw Fail("账号或密码错误"));

foreach (var (path, table) in new[] { ("organization", "t_organization"), ("merchant", "t_merchant"), ("merchantApp", "t_merchant_app"), ("role", "t_role"),
    ("customer", "t_account") })
{
    Post($"/{path}/add", (body, user, db) => Insert(db, table, Fields(db, table, body), user));
    Post($"/{path}/update", (body, user, db) => Update(db, table, Fields(db, table, body), Prop(body, "id"), user));
    if (table is "t_organization" or "t_merchant" or "t_merchant_app" or "t_role")
    {
        Post($"/{path}/delete", (body, user, db) => Ids(body).Sum(id => Exec(db, $"delete from {table} where id = ?1", id)));
    }
}
// 充值记录记入其账户（线下充值），提现从其账户扣除；修改了账户或金额时冲回原流水，再记新流水
foreach (var (path, table, type, sign) in new[] { ("recharge", "t_receipt", TransactionType.OfflineRecharge, 1m), ("cashOut", "t_cash_out", TransactionType.CashOut, -1m) })
{
    Post($"/{path}/add", (body, user, db) => InTransaction(db, () =>
    {
        var id = Insert(db, table, Fields(db, table, body), user);
        LedgerOf(db, table, id, type, sign, user);
        return id;
    }));
    Post($"/{path}/update", (body, user, db) => InTransaction(db, () =>
    {
        var id = Value(Prop(body, "id"));
        var old = Row(db, $"select account_id, amount from {table} where id = ?1", id);
        var count = Update(db, table, Fields(db, table, body), Prop(body, "id"), user);
        var now = Row(db, $"select account_id, amount from {table} where id = ?1", id)!;
        if (!Equals(old!["account_id"], now["account_id"]) || Decimal(old["amount"]) != Decimal(now["amount"]))
        {
            Ledger(db, old["account_id"], -sign * Decimal(old["amount"]), null, type, id, "冲正", user);
            LedgerOf(db, table, id, type, sign, user);
        }
        return count;
    }));
}
Post("/role/updateRolePermission", (body, user, db) => Update(db, "t_role", Fields(db, "t_role", body), Prop(body, "id"), user));

Post("/user/add", (body, user, db) =>
{
    var fields = Fields(db, "t_user", body);
    if (fields.GetValueOrDefault("password") is string password)
    {
        fields["password"] = Hash(password);
    }
    return Insert(db, "t_user", fields, user);
});
// 修改时表单带回的是已保存的密码：与库中相同则不改，不同则为新密码
Post("/user/update", (body, user, db) =>
{
    var fields = Fields(db, "t_user", body);
    if (fields.Remove("password", out var password) && password is string text
        && text != Scalar(db, "select password from t_user where id = ?1", Value(Prop(body, "id"))) as string)
    {
        fields["password"] = Hash(text);
    }
    return Update(db, "t_user", fields, Prop(body, "id"), user);
});
Post("/user/delete", (body, user, db) => Ids(body).Sum(id => Exec(db, "delete from t_user where id = ?1", id)));
Post("/user/updatePasswd", (body, user, db) =>
    Update(db, "t_user", new() { ["password"] = Hash(Str(body, "Password") ?? throw Fail("请输入密码")) }, Prop(body, "ClientId"), user));

Post("/recharge/apply/add", (body, user, db) =>
{
    var bytes = Convert.FromBase64String(Str(body, "imageData") ?? throw Fail("请选择图片"));
    var imageId = Convert.ToHexString(MD5.HashData(bytes));
    if (Scalar(db, "select count(*) from t_image where id = ?1", imageId) is 0L)
    {
        Insert(db, "t_image", new() { ["id"] = imageId, ["name"] = Value(Prop(body, "imageName")), ["content_type"] = Value(Prop(body, "imageType")), ["data"] = bytes }, user);
    }
    var fields = Fields(db, "t_recharge_apply", body);
    fields["image_id"] = imageId;
    fields["status"] = 0L;
    return Insert(db, "t_recharge_apply", fields, user);
});
Post("/recharge/apply/pass", (body, user, db) => InTransaction(db, () =>
{
    var id = Value(Prop(body, "id"));
    var apply = Row(db, "select * from t_recharge_apply where id = ?1 and status = 0", id) ?? throw Fail("充值申请不存在或已审核");
    var amount = Decimal(Value(Prop(body, "confirmationAmount")));
    if (amount <= 0)
    {
        throw Fail("确认金额必须大于0");
    }
    var memo = Value(Prop(body, "memo"));
    var rechargeDate = Value(Prop(body, "rechargeDate"));
    Exec(db, "update t_recharge_apply set status = 1, memo = ?2, recharge_date = ?3, verify_user = ?4, verify_date = ?5, modify_user = ?4, modify_date = ?5 where id = ?1",
        id, memo, rechargeDate, user, Now());
    var receipt = Insert(db, "t_receipt", new()
    {
        ["account_id"] = apply["account_id"], ["amount"] = amount, ["original_amount"] = apply["amount"], ["currency"] = apply["arrive_currency"] ?? "CNY",
        ["doc_num"] = Value(Prop(body, "drawerBillNo")), ["description"] = apply["description"], ["image_id"] = apply["image_id"], ["receipt_date"] = rechargeDate, ["pay_way"] = 1L,
        ["collection_account"] = Str(body, "confirmationAccount") ?? apply["collection_account"], ["memo"] = memo, ["status"] = 1L
    }, user);
    Ledger(db, apply["account_id"], amount, null, apply["type"], apply["id"], memo, user);
    return receipt;
}));
Post("/recharge/apply/reject", (body, user, db) =>
    Exec(db, "update t_recharge_apply set status = 2, memo = ?2, verify_user = ?3, verify_date = ?4, modify_user = ?3, modify_date = ?4 where id = ?1 and status = 0",
        Value(Prop(body, "id")), Value(Prop(body, "memo")), user, Now()) is 1 ? 1 : throw Fail("充值申请不存在或已审核"));
Post("/recharge/apply/delete", (body, user, db) => Ids(body).Sum(id => Exec(db, "delete from t_recharge_apply where id = ?1 and status = 0", id)));
Post("/recharge/apply/findAllBankAccount", (body, user, db) =>
    Rows(db, "select currency, bank, account_name, account from t_bank_account where status = 1 order by id")
        .GroupBy(r => (string)r["currency"]!)
        .ToDictionary(g => g.Key, g => g.Select(r => new Dictionary<string, object?> { ["bank"] = r["bank"], ["accountname"] = r["account_name"], ["account"] = r["account"] })));

Post("/gatewayPayment/notify", (body, user, db) =>
    Ids(body).Sum(id => Exec(db, "update t_gateway_payment set modify_user = ?2, modify_date = ?3 where id = ?1 and status = 1", id, user, Now())));

Post("/transfer", (body, user, db) => InTransaction(db, () =>
{
    var from = Scalar(db, "select id from t_account where account = ?1 and status = 1", Value(Prop(body, "FromAccount"))) ?? throw Fail("付款账户不存在");
    var to = Scalar(db, "select id from t_account where account = ?1 and status = 1", Value(Prop(body, "ToAccount"))) ?? throw Fail("收款账户不存在");
    var amount = Decimal(Value(Prop(body, "Amount")));
    if (amount <= 0)
    {
        throw Fail("转账金额必须大于0");
    }
    var reference = Value(Prop(body, "ReferenceNo"));
    var memo = Value(Prop(body, "Memo"));
    var id = Ledger(db, from, -amount, to, TransactionType.TransferOut, reference, memo, user);
    Ledger(db, to, amount, from, TransactionType.TransferIn, reference, memo, user);
    return id;
}));

app.MapGet("/file/{id}", (string id) =>
{
    using var db = Open();
    var image = Row(db, "select data, content_type from t_image where id = ?1", id);
    return image == null ? Results.NotFound() : Results.File((byte[])image["data"]!, image["content_type"] as string ?? "application/octet-stream");
});

app.Run();
return 0;

// 每个 POST 一个连接；回复 {status, message, data}，异常回复 status "error" 与其消息
void Post(string path, Func<JsonNode?, string?, SqliteConnection, object?> handler)
{
    app.MapPost(path, async (HttpContext context) =>
    {
        var text = await new StreamReader(context.Request.Body).ReadToEndAsync();
        var account = context.Request.Headers["X-Account"].FirstOrDefault();
        try
        {
            using var db = Open();
            var data = handler(string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text), account == null ? null : Uri.UnescapeDataString(account), db);
            return Results.Json(new { status = "success", message = (string?)null, data });
        }
        catch (Exception e)
        {
            return Results.Json(new { status = "error", message = e.Message, data = (object?)null });
        }
    });
}

SqliteConnection Open()
{
    var db = new SqliteConnection(connectionString);
    db.Open();
    OracleSql.Register(db);
    return db;
}

static Exception Fail(string message) => new InvalidOperationException(message);

static string Now() => DateTime.Now.ToString(OracleSql.DateFormat);

static string Hash(string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password))).ToLowerInvariant();

static decimal Decimal(object? value) => Convert.ToDecimal(value, CultureInfo.InvariantCulture);

/// <summary>JSON 属性，名称不分大小写</summary>
static JsonNode? Prop(JsonNode? body, string name) =>
    (body as JsonObject)?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

static string? Str(JsonNode? body, string name) => Value(Prop(body, name)) is DBNull ? null : Convert.ToString(Value(Prop(body, name)), CultureInfo.InvariantCulture);

/// <summary>JSON 值 -> SQLite 值；ISO 日期文本存为 'yyyy-MM-dd HH:mm:ss'</summary>
static object Value(JsonNode? node) => node switch
{
    null => DBNull.Value,
    JsonValue v when v.TryGetValue<string>(out var s) =>
        Regex.IsMatch(s, @"^\d{4}-\d\d-\d\dT\d\d:\d\d") ? DateTime.Parse(s, CultureInfo.InvariantCulture).ToString(OracleSql.DateFormat) : s,
    JsonValue v when v.TryGetValue<bool>(out var b) => b ? 1L : 0L,
    JsonValue v when v.TryGetValue<long>(out var l) => l,
    JsonValue v => v.GetValue<double>(),
    _ => node.ToJsonString()
};

/// <summary>删除、通知的请求体：[{"id":1},...] 或 [1,...]</summary>
static IEnumerable<object> Ids(JsonNode? body) =>
    (body as JsonArray ?? throw Fail("请求体应为数组")).Select(n => Value(n is JsonObject ? Prop(n, "id") : n)).ToList();

/// <summary>请求体中与表的列同名的属性（AccountId、accountId、account_id 都对应 account_id）</summary>
static Dictionary<string, object?> Fields(SqliteConnection db, string table, JsonNode? body)
{
    var columns = Rows(db, $"select name from pragma_table_info('{table}')").Select(r => (string)r["name"]!).ToList();
    var fields = new Dictionary<string, object?>();
    foreach (var (key, node) in body as JsonObject ?? throw Fail("请求体应为对象"))
    {
        var column = columns.FirstOrDefault(c => c.Replace("_", "") == key.Replace("_", "").ToLowerInvariant());
        if (column != null && !column.StartsWith("create_") && !column.StartsWith("modify_"))
        {
            fields[column] = Value(node);
        }
    }
    return fields;
}

/// <summary>新增一行（空值与不大于 0 的 id 不写，取表的默认值），返回新 id</summary>
static long Insert(SqliteConnection db, string table, Dictionary<string, object?> fields, string? user)
{
    var values = fields.Where(f => f.Value is not (null or DBNull) && !(f.Key == "id" && f.Value is long and <= 0)).ToDictionary();
    values["create_user"] = values["modify_user"] = user;
    values["create_date"] = values["modify_date"] = Now();
    Exec(db, $"insert into {table} ({string.Join(", ", values.Keys)}) values ({string.Join(", ", values.Keys.Select((_, i) => "?" + (i + 1)))})", values.Values.ToArray());
    return (long)Scalar(db, "select last_insert_rowid()")!;
}

/// <summary>按 id 修改一行，返回修改的行数；没有该行时失败</summary>
static int Update(SqliteConnection db, string table, Dictionary<string, object?> fields, JsonNode? id, string? user)
{
    var values = fields.Where(f => f.Key != "id").ToDictionary();
    values["modify_user"] = user;
    values["modify_date"] = Now();
    var sets = values.Keys.Select((k, i) => $"{k} = ?{i + 1}");
    var count = Exec(db, $"update {table} set {string.Join(", ", sets)} where id = ?{values.Count + 1}", values.Values.Append(Value(id)).ToArray());
    return count > 0 ? count : throw Fail("记录不存在");
}

/// <summary>改余额并记一条流水（余额不足时失败），返回流水 id；流水金额记正数，方向由类型表示</summary>
static long Ledger(SqliteConnection db, object? accountId, decimal amount, object? otherAccountId, object? type, object? reference, object? memo, string? user)
{
    var before = Decimal(Scalar(db, "select coalesce(balance, 0) from t_account where id = ?1", accountId) ?? throw Fail("账户不存在"));
    if (before + amount < 0)
    {
        throw Fail("余额不足");
    }
    Exec(db, "update t_account set balance = ?2, modify_user = ?3, modify_date = ?4 where id = ?1", accountId, before + amount, user, Now());
    return Insert(db, "t_transaction_history", new()
    {
        ["account_id"] = accountId, ["other_account_id"] = otherAccountId, ["amount"] = Math.Abs(amount), ["before_amount"] = before, ["after_amount"] = before + amount,
        ["transaction_type"] = type, ["reference_no"] = reference, ["memo"] = memo
    }, user);
}

/// <summary>收款单或提现单按其账户与金额记流水（金额须大于 0），sign 1 入账、-1 出账</summary>
static long LedgerOf(SqliteConnection db, string table, object id, long type, decimal sign, string? user)
{
    var record = Row(db, $"select account_id, amount, memo from {table} where id = ?1", id)!;
    var amount = Decimal(record["amount"]);
    return amount > 0 ? Ledger(db, record["account_id"], sign * amount, null, type, id, record["memo"], user) : throw Fail("金额必须大于0");
}

static T InTransaction<T>(SqliteConnection db, Func<T> action)
{
    Exec(db, "begin immediate");
    try
    {
        var result = action();
        Exec(db, "commit");
        return result;
    }
    catch
    {
        Exec(db, "rollback");
        throw;
    }
}

static SqliteCommand Command(SqliteConnection db, string sql, object?[] args)
{
    var cmd = db.CreateCommand();
    cmd.CommandText = sql;
    for (var i = 0; i < args.Length; i++)
    {
        cmd.Parameters.AddWithValue("?" + (i + 1), args[i] ?? DBNull.Value);
    }
    return cmd;
}

static int Exec(SqliteConnection db, string sql, params object?[] args)
{
    using var cmd = Command(db, sql, args);
    return cmd.ExecuteNonQuery();
}

static object? Scalar(SqliteConnection db, string sql, params object?[] args)
{
    using var cmd = Command(db, sql, args);
    return cmd.ExecuteScalar() is var v and not DBNull ? v : null;
}

static List<Dictionary<string, object?>> Rows(SqliteConnection db, string sql, params object?[] args)
{
    using var cmd = Command(db, sql, args);
    using var reader = cmd.ExecuteReader();
    var rows = new List<Dictionary<string, object?>>();
    while (reader.Read())
    {
        rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? null : reader.GetValue(i)));
    }
    return rows;
}

static Dictionary<string, object?>? Row(SqliteConnection db, string sql, params object?[] args) => Rows(db, sql, args).FirstOrDefault();

/// <summary>流水类型：充值申请的流水取申请的类型，其余用这几个</summary>
static class TransactionType
{
    public const long CashOut = 2;
    public const long TransferOut = 3;
    public const long OfflineRecharge = 4;
    public const long TransferIn = 5;
}
