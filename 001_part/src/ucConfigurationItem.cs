/*
 * A configuration row control that shows an item's name in a label beside a text box holding its
 * value, with the item's description as a balloon tooltip. The four-argument constructor, also
 * reached through the static factory, first runs the parameterless one to build the label and
 * tooltip. It then stores the width, item, directory name and position, creates the text box and
 * lays out the row in AddControl. Focus on the row is passed to the text box, and ToString returns
 * its current text.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace 设备查找工具
{
    public partial class ucConfigurationItem : UserControl
    {
        private int TotalWidth = 0;
        private string DirName = null;
        ConfigInfo info;
        Control inputCtrl;
        /// <summary>
        /// 配置输入控件
        /// </summary>
        public Control InputCtrl
        {
            get { return inputCtrl; }
        }
        /// <summary>
        /// 配置项信息
        /// </summary>
        public ConfigInfo ItemInfo
        {
            get { return info; }
        }
        /// <summary>
        /// 值
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reads the text box's live text, so it reflects user edits rather than the original
            // info.Value.
            return inputCtrl.Text;
        }
        /// <summary>
        /// 模块名称
        /// </summary>
        public string ModuleName
        {
            get { return DirName; }
        }
        private int ParamIndex;
        private System.Windows.Forms.Label lbl_name;
        /// <summary>
        /// Tool提示.
        /// </summary>
        private ToolTip ttpSettings = new ToolTip();
        public ucConfigurationItem()
        {
            InitializeComponent();
            
            // Delays are in milliseconds: the tip appears after 200 ms and stays for 10 seconds.
            ttpSettings.InitialDelay = 200;
            ttpSettings.AutoPopDelay = 10000;
            ttpSettings.ReshowDelay = 200;
            ttpSettings.ShowAlways = true; 
            ttpSettings.IsBalloon = true;    
            this.GotFocus += new EventHandler(ucConfigurationItem_GotFocus);
            
        }

        private void ucConfigurationItem_GotFocus(object sender, EventArgs e)
        {
            // Passes focus to the text box, so focusing the row lands in the editable field.
            inputCtrl.Focus();
        }
        /// <summary>
        /// 配置项
        /// </summary>
        /// <param name="Width">总宽度</param>
        /// <param name="cInfo">配置项</param>
        /// <param name="paramIndex">当前配置项位置(顺序选中)</param>
        public ucConfigurationItem(int Width,ConfigInfo cInfo,string dirName,int paramIndex):this()
        {
            this.TotalWidth = Width;
            this.info = cInfo;
            DirName = dirName;
            this.ParamIndex = paramIndex;
            TextBox txt = new TextBox();
            txt.Text = info.Value;
            txt.BorderStyle = BorderStyle.FixedSingle;
            // Must be assigned before AddControl, which positions, names and adds this control.
            inputCtrl = txt;
            AddControl();
        }

        private void AddControl()
        {
            // Set before the label width is read below, because the auto-sized label's width
            // follows its text.
            lbl_name.Text = info.Name + ":";
            this.Tag = info.Name;
            // Tab order follows the item's position in the list.
            this.TabIndex = ParamIndex;
            this.Width = TotalWidth;
            // The text box fills the width the label leaves: with TotalWidth 600 and a 65-pixel
            // label, it sits at x = 65 and is 535 wide.
            inputCtrl.Location = new Point(lbl_name.Width, 0);
            inputCtrl.Width = TotalWidth - lbl_name.Width;
            // For example, index 3 gives "param3".
            inputCtrl.Name = string.Format("param{0}", ParamIndex);
            this.Controls.Add(inputCtrl);
            this.ttpSettings.SetToolTip(inputCtrl, info.Description);
        }

        /// <summary>
        /// Creates the row exactly as the four-argument constructor does.
        /// </summary>
        public static ucConfigurationItem CteateUcConfigurationItem(int Width, ConfigInfo cInfo, string dirName, int paramIndex)
        {
            ucConfigurationItem item = null;
            item = new ucConfigurationItem(Width, cInfo, dirName, paramIndex);
            return item;
        }
        
    }
}
