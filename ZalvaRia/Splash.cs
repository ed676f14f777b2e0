using System.Windows.Forms;

namespace ZalvaRia
{
    /// <summary>
    /// The start-up window, shown while the program loads. Its icon is every form's icon.
    /// </summary>
    public partial class Splash : Form
    {
        public Splash()
        {
            InitializeComponent();
        }
    }
}
