/*
 * Backs a dialog that either adds a new user or edits an existing one, depending on whether Id was
 * set before QueryCommand runs. Query decides which buttons to show from the caller's permissions,
 * then loads the user row into the Data dictionary. SaveCommand rebuilds a user object from Data
 * and checks account and name. It posts the object to the add or the update endpoint according to
 * the row's ID, closing the window with true on success.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using PAY.Client.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PAY.Client.Models;

namespace PAY.Client.ViewModels.Sys
{
    public class UserManagementAddViewModel : NotificationObject
    {
        #region 属性
        /// <summary>
        /// Holds a VisibilityModel string (COLLAPSED or VISIBLE, as set in Query) for the save
        /// button.
        /// </summary>
        string _isHiddenSaveCommand;
        private Dictionary<string, dynamic> _data = new Dictionary<string, dynamic>();
        private int? _id;
        private string _isShowModify = "Visibility";
        #endregion
        #region Properites属性
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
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

        public string IsShowModify
        {
            get { return _isShowModify; }
            set
            {
                _isShowModify = value;
                RaisePropertyChanged("IsShowModify");
            }
        }

        #endregion
        #region ctor构造
        public UserManagementAddViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Add);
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
                // Both values start collapsed, so a caller without the matching permission keeps
                // them collapsed in either mode.
                IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
                IsShowModify = VisibilityModel.COLLAPSED;

                if (!Id.HasValue)
                {
                    // No Id means add mode: the AddUser permission reveals the save button and
                    // also sets IsShowModify visible.
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddUser")))
                    {
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                        IsShowModify = VisibilityModel.VISIBLE;
                    }
                    // Id becomes 0 before the query below, which then looks up ID 0; after this
                    // line Id.HasValue is true in both modes.
                    Id = 0;
                }
                else
                {
                    // Edit mode needs UpdateUser to show the save button, and IsShowModify stays
                    // collapsed here even when it is granted.
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateUser")))
                    {
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                        IsShowModify = VisibilityModel.COLLAPSED;
                    }
                }

                // Loads the single user row chosen by the ? parameter; its columns fill Data,
                // which Add reads back key by key.
                string sql = @"
                                select
	                                s.id,
	                                s.name,
                                    s.password,
                                    s.account,
	                                s.organization_id,
	                                s.role_id,
                                    s.departmant,
	                                s.kind,
	                                s.status,
                                    s.gender,
                                    s.birthday,
                                    s.phone,
                                    s.email,
                                    s.qq,
                                    s.wechat,
                                    s.skype,
                                    s.msn,
                                    s.memo
                                from
	                                 t_user s where s.id=?";
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 增加用户
        /// </summary>
        private void Add(Window win)
        {
            // Data starts as an empty dictionary, so this only stops a save when Query has set it
            // to null.
            if (Data == null) { return; }
            try
            {
                // Every key is read with the dictionary indexer, so a Data missing any of them
                // throws KeyNotFoundException, which the catch below shows. The property names
                // become the JSON field names, e.g. organization_id, and status is read by the
                // query but not sent.
                var model = new
                {
                    id = Converter.Convert<int?>(Data["ID"]),
                    account = Converter.Convert<string>(Data["ACCOUNT"]),
                    name = Converter.Convert<string>(Data["NAME"]),
                    password = Converter.Convert<string>(Data["PASSWORD"]),
                    organization_id = Converter.Convert<int?>(Data["ORGANIZATION_ID"]),
                    role_id = Converter.Convert<int?>(Data["ROLE_ID"]),
                    kind = Converter.Convert<string>(Data["KIND"]),
                    gender = Converter.Convert<int?>(Data["GENDER"]),
                    birthday = Converter.Convert<DateTime?>(Data["BIRTHDAY"]),
                    phone = Converter.Convert<string>(Data["PHONE"]),
                    email = Converter.Convert<string>(Data["EMAIL"]),
                    departmant = Converter.Convert<string>(Data["DEPARTMANT"]),
                    memo = Converter.Convert<string>(Data["MEMO"]),
                    wechat = Converter.Convert<string>(Data["WECHAT"]),
                    qq = Converter.Convert<string>(Data["QQ"]),
                    msn = Converter.Convert<string>(Data["MSN"]),
                    skype = Converter.Convert<string>(Data["SKYPE"])
                };

                // Whitespace-only input counts as empty, so an account of "  " is rejected before
                // anything is posted.
                if (string.IsNullOrWhiteSpace(model.account))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Account"));
                    return;
                }

                if (string.IsNullOrWhiteSpace(model.name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Name"));
                    return;
                }

                // The choice uses the ID read back from Data, not the Id property: null, 0 or a
                // negative ID posts to /user/add, while e.g. 15 posts to /user/update.
                if (!model.id.HasValue || model.id <= 0)
                {
                    string json = JsonConvert.SerializeObject(model);
                    Result<int?> result = DataRequest.Post<int?>("/user/add", json, 60000, true);
                    // Any Status other than "success" keeps the dialog open with a failure
                    // message.
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.AddSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AddFailed"));
                    }

                }
                else
                {
                    // An update sends the same object as an add, ID included.
                    string json = JsonConvert.SerializeObject(model);
                    Result<int?> result = DataRequest.Post<int?>("/user/update", json, 60000, true);
                    if (result.Status == "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Conversion or posting errors end here as a message, and the dialog stays open.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindown(Window win)
        {
            // A false DialogResult makes UserManagementListViewModel skip its reload.
            win.DialogResult = false;
        }
        #endregion
    }
}
