using System;
using System.Windows.Forms;
using System.IO;


namespace fenteLor
{
    public partial class ConnectOpenForm : Form
    {
        public ConnectOpenForm()
        {
            InitializeComponent();
        }

        // 窗体加载时，初始化YJK路径
        private void ConnectOpenForm_Load(object sender, EventArgs e)
        {
            // 设置连接的YJK路径
            textBoxPathName.Text = IGlobalData.m_strNorratroProjectPathName;
        }

        /// <summary>
        /// The directory comes from the text as typed, before the extension is added, and is
        /// created if missing so the linked file can later be written there. An empty box leaves
        /// the default link.
        /// </summary>
        private void ButtonOk_Click(object sender, EventArgs e)
        {
            //设置文件扩展名
            string strPath = textBoxPathName.Text.Length == 0 ? "" : Path.GetDirectoryName(textBoxPathName.Text);
            string strExt = Path.GetExtension(textBoxPathName.Text);
            // The comparison is exact, so any other extension stays and ".norratro" follows it,
            // e.g. "a.txt" becomes "a.txt.norratro".
            if (textBoxPathName.Text.Length > 0 && strExt != ".norratro")
                textBoxPathName.Text += ".norratro";

            //不存在的目录路径自动创建
            if (!string.IsNullOrEmpty(strPath) && !Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }

            //保存YJK工程路径
            IGlobalData.m_strNorratroProjectPathName = textBoxPathName.Text;
            this.Close();
            this.DialogResult = DialogResult.OK;

            // This runs after the result is set and writes the chosen path into the settings file
            // beside the model.
            IGlobalData.SaveConfiguration();

        }

        private void ButtonBrowse_Click(object sender, EventArgs e)
        {
            // 打开选择工程文件对话框
            var openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Path.GetDirectoryName(IGlobalData.m_strRevitProjectPathName);
            openFileDialog.Filter = "norratro files(*.norratro)|*.norratro";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.FileName = Path.GetFileNameWithoutExtension(IGlobalData.m_strRevitProjectPathName) + ".norratro";
            openFileDialog.Title = "确定YJK工程路径文件名";
            openFileDialog.AddExtension = true;
            // A project file that does not exist yet may be chosen.
            openFileDialog.CheckFileExists = false;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                textBoxPathName.Text = openFileDialog.FileName;
            }
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
