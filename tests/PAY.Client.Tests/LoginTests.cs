/*
 * Checks sign-in against the server that ServerFixture starts. A wrong password returns an error
 * message and saves no login or permissions; the right one saves the account and grants role
 * codes.
 */
using System;
using System.IO;
using PAY.Client.Models;
using PAY.Client.Utils;
using Xunit;

namespace PAY.Client.Tests
{
    public class LoginTests : IClassFixture<ServerFixture>
    {
        [Fact]
        public void A_right_password_stores_the_user_and_its_permissions_and_a_wrong_one_nothing()
        {
            // The saved settings folder and the permissions are cleared first, so a login left by
            // an earlier run or test cannot make the wrong-password asserts pass or fail.
            var settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings");
            if (Directory.Exists(settings))
            {
                Directory.Delete(settings, true);
            }
            UserPermition.Set(null);

            Assert.Equal("账号或密码错误", LoginUtils.Login("admin", "wrong").Message);
            Assert.Null(SerializeUtils.Get<LoginSettingModel>());
            Assert.False(UserPermition.HasPermition("AddRole"));

            Assert.Equal("success", LoginUtils.Login("admin", "admin123").Status);
            Assert.Equal("admin", SerializeUtils.Get<LoginSettingModel>().Account);
            // The granted code is looked up through its language key. Q_Amount stays denied, which
            // shows the admin role does not grant every code.
            Assert.True(UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddRole")));
            Assert.False(UserPermition.HasPermition("Q_Amount"));
        }
    }
}
