/*
 * Tests the client helpers: value conversion, language lookup, permission tree ticking, SQL
 * IN-clause building, pick lists and the permission set. The assembly attribute below turns off
 * parallel runs for every test class, LoginTests included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PAY.Client.Data;
using PAY.Client.Utils;
using Xunit;

// UserPermition and the signed-in user are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PAY.Client.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void Converter_reads_textual_booleans_and_DBNull()
        {
            // "True"/"False" become 1/0 for ints, and "1"/0 become bools. DBNull gives null for
            // nullable and reference types but 0 for int.
            Assert.Equal(1, Converter.Convert<int?>("True"));
            Assert.Equal(0, Converter.Convert<int>("False"));
            Assert.True(Converter.Convert<bool?>("1"));
            Assert.False(Converter.Convert<bool>(0));
            Assert.Null(Converter.Convert<int?>(DBNull.Value));
            Assert.Equal(0, Converter.Convert<int>(DBNull.Value));
            Assert.Null(Converter.Convert(DBNull.Value, typeof(string)));
            Assert.Equal(12, Converter.Convert<int?>("12"));
        }

        [Fact]
        public void Language_fills_in_the_argument_key_and_TryGet_misses_quietly()
        {
            // The argument is itself a key, and its text, not the key, replaces {0}. For a missing
            // key, TryGet returns null while Get throws.
            var text = Language.Get("Lang.Validate.Required", "Lang.Name");
            Assert.Contains(Language.Get("Lang.Name"), text);
            Assert.DoesNotContain("{0}", text);
            Assert.Null(Language.TryGet("Lang.NoSuchKey"));
            Assert.Throws<KeyNotFoundException>(() => Language.Get("Lang.NoSuchKey"));
        }

        [Fact]
        public void PermissionListUtil_ticks_the_role_codes_that_HasPermition_is_asked_for()
        {
            // The module, child and permission levels are flattened into one list. Only codes
            // named in the comma-separated string are ticked, and an ordinal sort makes the check
            // independent of tree order.
            var items = PermissionListUtil.GetAllpermissionDic2("AddRole,Q_Amount")
                .SelectMany(m => m.ChildrenData).SelectMany(s => s.PermissionListData).ToList();
            Assert.Equal(new[] { "AddRole", "Q_Amount" }, items.Where(i => i.IsSelected).Select(i => i.Code).OrderBy(c => c, StringComparer.Ordinal));
            Assert.Contains(items, i => i.Code == Language.TryGet("Lang.RolePermissionsSetting.UpdateOtherUserPassword"));
            Assert.Contains(items, i => i.Code == "Q_Client");
        }

        [Fact]
        public void SqlUtils_quotes_values_and_groups_them_by_1000()
        {
            // Single quotes are doubled inside values.
            Assert.Equal("t.no in ('a','O''Hara')", SqlUtils.getOracleSQLIn(new List<string> { "a", "O'Hara" }, "t.no"));
            // 2001 values split into chunks of 1000, 1000 and 1. That gives three "t.no in ("
            // groups joined by two "or", and the last chunk holds only '2000'.
            var sql = SqlUtils.getOracleSQLIn(Enumerable.Range(0, 2001).Select(i => i.ToString()).ToList(), "t.no");
            Assert.Equal(3, Regex.Matches(sql, @"t\.no in \(").Count);
            Assert.Equal(2, Regex.Matches(sql, @"\) or t\.no").Count);
            Assert.EndsWith("in ('2000')", sql);
        }

        [Fact]
        public void EnumProvider_pages_by_the_pager_sizes_and_puts_None_first_when_optional()
        {
            Assert.Equal(new int?[] { 10, 20, 50, 100 }, new EnumProvider().PageNumber.Select(i => i.Value));
            var required = new EnumProvider().RechargeApplyStatus;
            // Optional adds one leading entry with a null Value and the Lang.None text.
            var optional = new EnumProvider { Optional = true }.RechargeApplyStatus;
            Assert.Equal(required.Count + 1, optional.Count);
            Assert.Null(optional[0].Value);
            Assert.Equal(Language.Get("Lang.None"), optional[0].Name);
        }

        [Fact]
        public void UserPermition_holds_only_the_role_codes()
        {
            UserPermition.Set("AddRole,DeleteRole");
            Assert.True(UserPermition.HasPermition("DeleteRole"));
            Assert.False(UserPermition.HasPermition("Q_Amount"));
            // A key missing from TryGet gives null, and asking for null returns false.
            Assert.False(UserPermition.HasPermition(Language.TryGet("Lang.NoSuchKey")));
        }
    }
}
