using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DralaliaFamily
{
    /// <summary>
    /// Elément de la liste des familles : affiche le nom de la famille, et son image est rangée
    /// sous ce nom dans la liste d'images (ImageKey).
    /// </summary>
    class FamilyItem : ListViewItem
    {
        public FileInfo fileInfo { get; private set; }
        public string DisplayName { get; private set; }
        /// <summary>
        /// Icône du fichier telle que le système l'affiche.
        /// </summary>
        public Image Image { get; private set; }

        public FamilyItem(FileInfo inFileInfo)
        {
            fileInfo = inFileInfo;
            DisplayName = Path.GetFileNameWithoutExtension(inFileInfo.Name);
            Image = Icon.ExtractAssociatedIcon(inFileInfo.FullName).ToBitmap();
            Text = DisplayName;
            ImageKey = DisplayName;
        }
    }
}
