/*
 * A tree node of the database model. It keeps child nodes, a title, a node type, per-node Settings
 * and one DataEntity payload, which is either a GridValue table or a single Value, plus a
 * separate, lazily built Properties node. Adding a child through Add or through the Nodes
 * collection's Inserted event makes this node its parent. GetMemento and SetMemento move the id,
 * counts, type, title and, for a Value payload, its type, storage type and stream offset to and
 * from a flat Memento. Clone deep-copies the subtree but shares the wrapper.
 */
namespace GALRALIX.DatabaseModel.Database
{
	using System;
	using System.IO.Compression;
	using System.Xml.Serialization;

	using GALRALIX.DatabaseModel.Collections;
	using GALRALIX.DatabaseModel.Storage;

	using RennoVia.Controls;
    using GALRALIX.DatabaseModel.Disk;
    using GALRALIX.DatabaseModel.Disk.LDOStorage;

	public class Node : DataEntity, ICloneable
	{
		private string physicalName = null;

        /// <summary>
        /// For a Value payload the memento also records where its bytes live; for a grid or no
        /// payload those three fields keep the Memento defaults.
        /// </summary>
        public Node.Memento GetMemento()
        {
            Node.Memento memento = new Node.Memento();
            memento.ID = id;
            memento.ItemsCount = ItemCount;
            memento.SubItemsCount = SubItemsCount;
            memento.Type = (int)NodeType;
            if (this.DataEntity != null && this.DataEntity is Value)
            {
                memento.ValueType = (int)(this.DataEntity as Value).Type;
                memento.StorageType = (this.DataEntity as Value).StorageType;
                memento.StreamOffset = (this.DataEntity as Value).Offset;
            }
            memento.Title = this.Title;

            return memento;
        }

        /// <summary>
        /// The Value fields are applied only when DataEntity is already a Value, so the payload
        /// must be attached before the memento is applied for them to be restored.
        /// </summary>
        public void SetMemento(Node.Memento memento)
        {
            this.id = memento.ID;
            // Keeps the global entity counter past every restored id. For example, memento ID 10
            // with counter 5 sets the counter to 11; the pre-increment also changes the memento's
            // own ID to 11.
            if (memento.ID > Data.EntityCounter)
            {
                Data.EntityCounter = ++memento.ID;
            }

            this.ItemCount = memento.ItemsCount;
            this.SubItemsCount = memento.SubItemsCount;
            this.NodeType = (NodeTypeEnum)memento.Type;
            if (this.DataEntity!= null && this.DataEntity is Value)
            {
                (this.DataEntity as Value).Type = (DataType)memento.ValueType;
                (this.DataEntity as Value).Offset = memento.StreamOffset;
                (this.DataEntity as Value).StorageType = memento.StorageType;
            }
            // Assigned through the property, so restoring a node raises the node-changed
            // notification.
            this.Title = memento.Title;
        }

		#region public Members

		private NodesCollection nodes = new NodesCollection();

		private IWrapper wrapper = null;

        /// <summary>
        /// External byte store used by Value for StorageType.External content: streams are created
        /// in it on write and reopened by offset on read.
        /// </summary>
        private Storage extStorage_ = new Storage();
        [XmlIgnoreAttribute]
        public Storage ExtStorage
        {
            get
            {
                return extStorage_;
            }
            set
            {
                extStorage_ = value;
            }
        }

		private NodeTypeEnum nodeType = NodeTypeEnum.PhoneItem;

        private int itemCount = -1;
        [XmlIgnoreAttribute]
        public bool Deleted
        {
            get
            {
                return deleted;
            }
            set
            {
                deleted = value;
            }
        }

        private int subItemsCount = 0;
        private bool sorted = false;
        private bool deleted = false;
        [XmlIgnoreAttribute]
        public Settings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value;
            }
        }
        [XmlIgnoreAttribute]
        public bool Sorted
        {
            get
            {
                return sorted;
            }
            set
            {
                sorted = value;
            }
        }
        [XmlIgnoreAttribute]
        public IStorage Storage
        {
            get
            {
                if (wrapper != null)
                {
                    return wrapper.Storage;
                }
                else
                {
                    return null;
                }
            }
        }
        [XmlIgnoreAttribute]
        public int SubItemsCount
        {
            get
            {
                return subItemsCount;
            }
            set
            {
                subItemsCount = value;
            }
        }
        [XmlIgnoreAttribute]
        public int ItemCount
        {
            get
            {
                // Computed once and cached: a grid node counts its rows at first read (3 rows give
                // 3), and any other node counts as 1. Rows added later are not counted unless the
                // setter resets the field to -1.
                if (itemCount == -1)
                {
                    if (this.IsGrid())
                    {
                        GridValue gValue = (this.DataEntity as GridValue);
                        this.itemCount = gValue.Rows.Count;
                    }
                    else
                    {
                        this.itemCount = 1;
                    }
                }

                return itemCount;
            }
            set
            {
                itemCount = value;
            }
        }
        [XmlIgnoreAttribute]
		public IWrapper Wrapper
		{
			get
			{
				return wrapper;
			}
			set
			{
				wrapper = value;
			}
		}

		public bool IsGrid()
		{
			// The is test is false on null, so a node without a payload is neither grid nor
			// binary.
			if (this.DataEntity != null && this.DataEntity is GridValue)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool IsBinary()
		{
			if (this.DataEntity != null && this.DataEntity is Value)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool IsFolder()
		{
			// Folder status comes only from the node type, not from the payload, so a folder-type
			// node can still carry a DataEntity.
			if (this.NodeType == NodeTypeEnum.Ordinary ||
				this.NodeType == NodeTypeEnum.Folder ||
                this.NodeType == NodeTypeEnum.DeleteFolder ||
                this.NodeType == NodeTypeEnum.PDAAcquired ||
                this.NodeType == NodeTypeEnum.PDANotAcquired)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private string title;
		private Node property;
		private Settings settings;
		private DataEntity data;

		public Node Property
		{
			get
			{
				// A Properties node never gets properties of its own, which stops the lazy
				// creation below from building an endless chain.
				if (NodeTypeEnum.Properties == this.nodeType)
				{
					return null;
				}

				// Created on first read and parented to this node, so reading Property on a node
				// without one creates it.
				if (this.property == null)
				{
					this.property = new Node("Properties", NodeTypeEnum.Properties);
					this.property.parent = this;
				}
				return this.property;
			}
			set
			{
				this.property = value;
			}
		}

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
				// Every assignment through the property raises the node-changed notification;
				// constructors and CopyTo write the field directly and raise none.
				Database.Common.Data.OnNodeChanged(this);
			}
		}

        [XmlIgnoreAttribute]
        public string PhisicalName
        {
            get
            {
                return physicalName;
            }
            set
            {
                physicalName = value;
            }
        }

		public NodeTypeEnum NodeType
		{
			get
			{
				return this.nodeType;
			}
			set
			{
				this.nodeType = value;
			}
		}
		#endregion public Members

		#region Public Methods

		public Node(string title, NodeTypeEnum nodeType)
			: base()
		{
			this.nodeType = nodeType;
			this.SelfInitialize(title);
		}

		public Node(string title) : base()
		{
			this.SelfInitialize(title);
		}

		public Node() : base()
		{
			this.SelfInitialize("");
		}

		/// <summary>
		/// Shared by all constructors. Every node gets fresh Settings and subscribes to its own
		/// child collection, so inserted children are reparented.
		/// </summary>
		private void SelfInitialize(string title)
		{
			this.settings = new Settings();
			this.nodes.Inserted += new RennoVia.Controls.Common.CollectionChange(nodes_Inserted);
			this.title = title;
		}

		[XmlIgnoreAttribute]
		public Node this[int index]
		{
			get
			{
				return this.nodes[index];
			}
		}

		public NodesCollection Nodes
		{
			get
			{
				return this.nodes;
			}
		}

		/// <summary>
		/// Sets the parent before adding; the Inserted handler then sets it again to the same node.
		/// </summary>
		public int Add(Node value)
		{
			value.parent = this;
			return this.nodes.Add(value);
		}

		public override string ToString()
		{
			return Title;
		}

		public DataEntity DataEntity
		{
			get
			{
                return this.data;
			}
			set
			{
				this.data = value;
			}
		}

		/// <summary>
		/// Also runs for children added straight to Nodes, as CopyTo does, so every child ends up
		/// pointing at this node.
		/// </summary>
		void nodes_Inserted(int index, object child)
		{
            ((Node)child).parent = this;
		}

		public void Remove(Node node)
		{
			this.Nodes.Remove(node);
		}

		/// <summary>
		/// Property, children, settings and payload are cloned, so the copy owns its own subtree
		/// while the wrapper is shared. A Value payload of a binary type, or a grid holding one,
		/// makes this throw InvalidOperationException from Value.Clone.
		/// </summary>
		protected void CopyTo(ref Node clone)
		{
			if (this.property != null)
			{
				clone.property = (Node)this.property.Clone();
			}

			foreach (Node node in this.Nodes)
			{
				clone.Nodes.Add((Node)node.Clone());
			}

			if (this.settings != null)
			{
				clone.settings = (Settings)this.settings.Clone();
			}

			if (this.data != null)
			{
                clone.data = (DataEntity)this.data.Clone();
			}

			clone.nodeType = this.nodeType;
			clone.wrapper = this.wrapper;
			clone.title = this.title;
			clone.physicalName = this.physicalName;
		}

		/// <summary>
		/// Equality is delegated to the DataEntity value comparison, which NodeComparer also relies
		/// on to return 0 for equal nodes.
		/// </summary>
		public override bool Equals(object obj)
		{
			return base.EqualsValue(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// The parameterless constructor gives the clone Settings and a wired child event. The
		/// DataEntity part is then copied before this class's fields.
		/// </summary>
		public override object Clone()
		{
			Node node = new Node();
			DataEntity entity = node;
			base.CopyTo(ref entity);
			this.CopyTo(ref node);
			return node;
		}

		#endregion Public Methods
        /// <summary>
        /// Flat snapshot of a node with enum values stored as ints, defaulting to zeros, an empty
        /// title and StorageType.Data.
        /// </summary>
        public class Memento
        {
            public Memento()
            {
            }

            private int id_ = 0;
            public int ID
            {
                get
                {
                    return id_;
                }
                set
                {
                    id_ = value;
                }
            }

            public int Type
            {
                get
                {
                    return type_;
                }
                set
                {
                    type_ = value;
                }
            }

            public int ItemsCount
            {
                get
                {
                    return itemsCount_;
                }
                set
                {
                    itemsCount_ = value;
                }
            }

            public int SubItemsCount
            {
                get
                {
                    return subItemsCount_;
                }
                set
                {
                    subItemsCount_ = value;
                }
            }

            public int ValueType
            {
                get
                {
                    return valueType_;
                }
                set
                {
                    valueType_ = value;
                }
            }

            public StorageType StorageType
            {
                get
                {
                    return storageType_;
                }
                set
                {
                    storageType_ = value;
                }
            }

            public long StreamOffset
            {
                get
                {
                    return streamOffset_;
                }
                set
                {
                    streamOffset_ = value;
                }
            }

            public string Title
            {
                get
                {
                    return title_;
                }
                set
                {
                    title_ = value;
                }
            }
            #region private

            private int type_ = 0;
            private int itemsCount_ = 0;
            private int subItemsCount_ = 0;
            private int valueType_ = 0;
            private StorageType storageType_ = StorageType.Data;
            private long streamOffset_ = 0;
            private string title_ = string.Empty;
            #endregion private
        }
	}
}
