// Stand-in for DevExpress's TextEdit editor, which no package registry here serves: a plain TextBox with the
// Properties the logon form sets. Not the vendor's code.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class TextEdit : TextBox
    {
        public TextEdit()
        {
            Properties = new Repository.RepositoryItemTextEdit(this);
        }

        public Repository.RepositoryItemTextEdit Properties { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTextEdit : ISupportInitialize
    {
        private readonly TextBox _owner;

        public RepositoryItemTextEdit(TextBox owner)
        {
            _owner = owner;
        }

        public char PasswordChar
        {
            get => _owner.PasswordChar;
            set => _owner.PasswordChar = value;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
