/*
 * Pairs an image with a file name and a database node, so the three travel as one object. The
 * image is fixed at construction, while the file name and the node can be reassigned later through
 * their properties.
 */
namespace GALRALIX
{
    using System.Drawing;
    using GALRALIX.DatabaseModel.Database;

    public class NamedImage
    {
        private Image image;
        private string filename;
        private Node node;

        /// <summary>
        /// Stores the three references as given; no argument is checked for null.
        /// </summary>
        public NamedImage(string filename, Image image, Node node) 
        {
            this.filename = filename;
            this.image = image;
            this.node = node;
        }

        #region                                     Properties

        public Image Image
        {
            get { return image; }
        }

        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        public Node Node
        {
            get { return node; }
            set { node = value; }
        }
        #endregion
    }
}
