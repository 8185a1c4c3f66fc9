using System;
using System.Collections;

namespace Syromex.iTunes
{
	/// <summary>
	/// Implements a collection of iTunes items.
	/// </summary>
	public abstract class NodeItemsCollection : ICollection
	{
		/// <summary>
		/// The node whose children are the stored items; additions and removals go to both it and
		/// innerList.
		/// </summary>
		protected NodeContainer nodeContainer;
		/// <summary>
		/// Counter node found among the children by counterSignature; its header's first four bytes
		/// hold the item count.
		/// </summary>
		protected Node header;
		/// <summary>
		/// Stored here for subclasses; this class itself does not read it.
		/// </summary>
		protected int headLength;
		private string serializeName;

		/// <summary>
		/// Called from the constructor, before the subclass constructor body has run, so overrides
		/// must not depend on subclass fields.
		/// </summary>
		protected abstract IItem InitItem(NodeContainer item);

		private ArrayList innerList = new ArrayList();

		protected Endian endian = Endian.Big;
		/// <summary>
		/// Initializes a new instance of the class based on the specified container holding all the items, the signatures of items and counter, as well as the endian used in the items.
		/// </summary>
		public NodeItemsCollection(NodeContainer nodeContainer, string elementSignature, string counterSignature, string serializeName, Endian endian, int headLength)
		{
			this.endian = endian;
			this.headLength = headLength;
			this.nodeContainer = nodeContainer;
      // Only direct children are scanned: containers with elementSignature become items and a
      // plain node with counterSignature becomes the header; with several matching nodes, the last
      // one wins.
      foreach (INode node in nodeContainer.Children)
      {
        if (node is NodeContainer)
        {
          NodeContainer nodeContainer2 = (NodeContainer)node;
          if (nodeContainer2.Signature == elementSignature)
          {
            IItem item = this.InitItem(nodeContainer2);
            this.innerList.Add(item);
            this.OnItemAdd(item);
          }
        }
        else if (node is Node && ((Node)node).Signature == counterSignature)
          this.header = (Node)node;
      }
			this.serializeName = serializeName;

			// Every change to the child list rewrites the stored count, keeping the file's counter
			// equal to the number of items.
			nodeContainer.NodeAdded += new NodeEventHandler(NodeCountChange);
			nodeContainer.NodeRemoved += new NodeEventHandler(NodeCountChange);
		}

		private void NodeCountChange(object sender, NodeEventArgs e)
		{
			// Throws NullReferenceException if no counter node was found in the constructor. The
			// list is updated before the child collection in InnerAdd and Remove, so the count
			// written here is already the new one.
			EndianAwareBinaryWriter.WriteInt(this.header.Header, 0, this.innerList.Count, this.endian);
		}

		protected virtual void OnItemAdd(IItem item)
		{
		}
		protected virtual void OnItemRemove(IItem item)
		{

		}

		protected void InnerAdd(IItem item)
		{
			this.innerList.Add(item);
			this.nodeContainer.Children.Add(item.Data);
			OnItemAdd(item);
		}

		/// <summary>
		/// Always returns true, even when the item was not in the collection.
		/// </summary>
		public bool Remove(IItem item)
		{
			this.innerList.Remove(item);
			this.nodeContainer.Children.Remove(item.Data);
			OnItemRemove(item);
			return true;
		}
		#region IList 成员

		/// <summary>
		/// Removes the item at the specified index from the collection.
		/// </summary>
		public bool RemoveAt(int index)
		{
			// Throws ArgumentOutOfRangeException for an index outside 0..Count-1.
			IItem item = this[index];
			return Remove(item);
		}

		/// <summary>
		/// Gets the item at the specified index.
		/// </summary>
		public IItem this[int index]
		{
			get { return (IItem)this.innerList[index]; }
		}
		#endregion

		#region ICollection 成员

		/// <summary>
		/// Copies the elements of the ICollection to an Array, starting at a particular Array index.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			this.innerList.CopyTo(array, index);
		}
		#endregion

		#region IEnumerable 成员

		/// <summary>
		/// Returns an IEnumerator that can iterate through the ICollection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.innerList.GetEnumerator();
		}
		#endregion

		#region ICollection Members

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count
		{
			get { return this.innerList.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the ICollection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			get { return this.innerList.IsSynchronized; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the ICollection.
		/// </summary>
		public object SyncRoot
		{
			get { return this.innerList.SyncRoot; }
		}
		#endregion

		public string SerializeName
		{
			get { return serializeName; }
		}
	}
}
