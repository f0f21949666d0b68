/*
 * Backs the dialog that sets another user's password. The opener must set Id before QueryCommand
 * runs. Query then reveals the save button when the caller holds UpdateOtherUserPassword, and
 * loads that user's ID, account and name into ClientId, Account and Name. UpdateCommand posts
 * ClientId with the new PassWord and closes the dialog with true on success.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using PAY.Client.Models;
using PAY.Client.Utils;
using System.Collections.Generic;
using System.Windows;

namespace PAY.Client.ViewModels.Sys
{
    public class UserSettingPpasswordViewModel : NotificationObject
    {
        #region 属性
        string _isHiddenSaveCommand;
        private int? _id;
        /// <summary>
        /// Stays null until Query loads a row, and Update does nothing while it is null.
        /// </summary>
        private Dictionary<string, dynamic> _data;
        #endregion
        #region Properites属性
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        /// <summary>
        /// 保存按钮是否隐藏
        /// </summary>
        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set
            {
                _isHiddenSaveCommand = value;
                RaisePropertyChanged("IsHiddenSaveCommand");
            }
        }

        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        public Dictionary<string, dynamic> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }


        /// <summary>
        /// Set by Query from the loaded row's ID and sent by Update to name the user whose password
        /// changes.
        /// </summary>
        private int _clientId;
        public int ClientId
        {
            get { return _clientId; }
            set { _clientId = value; RaisePropertyChanged("ClientId"); }
        }

        private string _account;
        public string Account
        {
            get { return _account; }
            set { _account = value; RaisePropertyChanged("Account"); }
        }

        private string _oldPass;
        public string OldPass
        {
            get { return _oldPass; }
            set { _oldPass = value; RaisePropertyChanged("OldPass"); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        private string _passWord;
        public string PassWord
        {
            get { return _passWord; }
            set { _passWord = value; RaisePropertyChanged("PassWord"); }
        }
        #endregion

        #region ctor构造
        public UserSettingPpasswordViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(Update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }
        #endregion

        #region Action方法
        /// <summary>
        /// 查询指定用户信息
        /// </summary>
        private void Query()
        {
            try
            {
                // The save button is hidden first, so it stays hidden both without an Id and
                // without the permission.
                IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
                // Without an Id nothing is loaded and Data remains null, which turns Update into a
                // no-op.
                if (!Id.HasValue)
                {
                    return;
                }
                if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateOtherUserPassword")))
                {
                    IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                }

                string sql = @" SELECT S.ID, S.NAME,S.ACCOUNT FROM T_USER S WHERE S.ID=?";

                // Loads only ID, NAME and ACCOUNT for the given Id.
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);
                if (Data != null)
                {
                    // ClientId comes from the loaded row rather than from Id; the ID's text is
                    // converted to int, e.g. "42" becomes 42.
                    ClientId = Converter.Convert<int>(Data["ID"].ToString());
                    // A null ACCOUNT or NAME becomes an empty string.
                    Account = Data["ACCOUNT"] == null ? "" : Data["ACCOUNT"].ToString();
                    Name = Data["NAME"] == null ? "" : Data["NAME"].ToString();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// 修改
        /// </summary>
        private void Update(Window win)
        {
            if (Data == null) { return; }
            try
            {
                // Only a null or empty password is rejected; a whitespace-only one passes this
                // check.
                if (string.IsNullOrEmpty(PassWord))
                {
                    MessageBox.Show(Language.Get("Lang.InputPassWord"));
                    return; //必填项
                }

                // Only ClientId and Password are sent, serialized as e.g.
                // {"ClientId":42,"Password":"..."}.
                var model = new { ClientId = ClientId, Password = PassWord };
                string json = JsonConvert.SerializeObject(model);
                Result<int?> result = DataRequest.Post<int?>("/user/updatePasswd", json, 60000, true);
                if (result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    // The server's Message is appended directly after the failure text, and the
                    // dialog stays open.
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + result.Message);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindown(Window win)
        {
            // False makes UserManagementListViewModel skip its reload.
            win.DialogResult = false;
        }

        #endregion
    }
}
