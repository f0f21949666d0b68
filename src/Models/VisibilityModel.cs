namespace PAY.Client.Models
{
    /// <summary>
    /// 控件可见性（绑定到 Visibility 的字符串值）
    /// </summary>
    public class VisibilityModel
    {
        public const string VISIBLE = "Visible";

        public const string COLLAPSED = "Collapsed";
    }
}
