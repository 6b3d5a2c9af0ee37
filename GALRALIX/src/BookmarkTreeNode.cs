/*
 * Tree node that shows a Bookmark by its Title, with image indices 0 and 0, and keeps the Bookmark
 * so it can be looked up later.
 */
namespace GALRALIX {
    using System.Windows.Forms;
    using RennoVia.Controls.TalnelorTreeView;

    using GALRALIX.DatabaseModel.Database;
    using GALRALIX.GUI.Common;
 
    /**
     * BookmarkTreeNode class
     */
    public class BookmarkTreeNode : TalnelorTreeNode {
            
        /** 
         * constructor.
         */
        public BookmarkTreeNode(Bookmark node)
              : base(node.Title, 0, 0) {
            this.node = node;
        }
            
        /// <summary>
        /// Setting a new Bookmark here does not change the displayed text, which the constructor
        /// took from Title.
        /// </summary>
        public Bookmark BookmarkNode {
            get {
                return node;
            }
            set {
                node = value;
            }
        }
    
        /** data */
        private Bookmark node;
    }
}
