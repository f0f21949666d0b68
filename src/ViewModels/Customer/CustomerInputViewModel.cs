using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System.Windows;
using System;
using System.Collections.Generic;
using PAY.Client.Utils;
using PAY.Client.Models;
using PAY.Client.Data;

namespace PAY.Client.ViewModels.Customer
{
    /// <summary>
    /// 新增或修改客户账户（t_account）
    /// </summary>
    public class CustomerInputViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> SaveCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }

        private string _isHiddenSaveCommand;

        public string IsHiddenSaveCommand
        {
            get { return _isHiddenSaveCommand; }
            set { _isHiddenSaveCommand = value; RaisePropertyChanged("IsHiddenSaveCommand"); }
        }

        private int? _id;

        public int? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        private int? _authId;

        public int? AuthId
        {
            get { return _authId; }
            set { _authId = value; RaisePropertyChanged("AuthId"); }
        }

        private Dictionary<string, Object> _data = new Dictionary<string, object>();

        public Dictionary<string, Object> Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }

        public CustomerInputViewModel()
        {
            this.QueryCommand = new DelegateCommand(this.Query);
            this.SaveCommand = new DelegateCommand<Window>(this.Save);
            this.CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }

        public void Query()
        {
            try
            {
                IsHiddenSaveCommand = VisibilityModel.COLLAPSED;
                if (!this.Id.HasValue)
                {
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.AddCustomer")))
                    {
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                    this.Id = 0;
                }
                else
                {
                    if (UserPermition.HasPermition(Language.TryGet("Lang.RolePermissionsSetting.UpdateCustomer")))
                    {
                        IsHiddenSaveCommand = VisibilityModel.VISIBLE;
                    }
                }
                var sql = @"
                            select
                                t.id,
                                t.account,
                                t.password,
                                t.name,
                                t.phone,
                                t.email,
                                t.manager_name,
                                t.status,
                                t.memo
                            from
                                t_account t where t.id = ?";

                this.Data = DataRequest.QueryDictionary(sql, new object[] { this.Id }, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        public void Save(Window win)
        {
            if (this.Data == null)
            {
                return;
            }

            try
            {
                var id = Converter.Convert<int?>(this.Data["ID"]);
                var isAdd = id == null || id <= 0;
                var obj = new
                {
                    Id = id,
                    AuthId = this.AuthId,
                    Account = Converter.Convert<string>(this.Data["ACCOUNT"]),
                    Password = Converter.Convert<string>(this.Data["PASSWORD"]),
                    Name = Converter.Convert<string>(this.Data["NAME"]),
                    Phone = Converter.Convert<string>(this.Data["PHONE"]),
                    Email = Converter.Convert<string>(this.Data["EMAIL"]),
                    ManagerName = Converter.Convert<string>(this.Data["MANAGER_NAME"]),
                    Status = Converter.Convert<int?>(this.Data["STATUS"]),
                    Memo = Converter.Convert<string>(this.Data["MEMO"]),
                };
                if (String.IsNullOrWhiteSpace(obj.Account))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Account"));
                    return;
                }
                // 修改时带回已保存的密码，只有新增时必须输入
                if (isAdd && String.IsNullOrEmpty(obj.Password))
                {
                    MessageBox.Show(Language.Get("Lang.InputPassWord"));
                    return;
                }
                if (String.IsNullOrWhiteSpace(obj.Name))
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.Name"));
                    return;
                }
                if (obj.Status == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.State"));
                    return;
                }
                string postData = JsonConvert.SerializeObject(obj);
                var result = DataRequest.Post<int?>(isAdd ? "/customer/add" : "/customer/update", postData, 60000, true);
                if (result.Status == "success")
                {
                    // 客户选择与账户下拉读客户缓存
                    DataCache.LoadClient();
                    MessageBox.Show(Language.Get(isAdd ? "Lang.AddSuccess" : "Lang.UpdateSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get(isAdd ? "Lang.AddFailed" : "Lang.UpdateFailed") + " " + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
