using System;
using System.Collections;

namespace Syromex.iTunes
{
	/// <summary>
	/// Implements a collection of iTunes properties.
	/// </summary>
	public abstract class NodePropertiesCollection : ICollection
	{
		/// <summary>
		/// Its own header holds the property count in its first four bytes, unlike
		/// NodeItemsCollection, which uses a separate counter node.
		/// </summary>
		protected NodeContainer nodeContainer;
		protected Endian endian;

		/// <summary>
		/// Called from the base constructor, so overrides must not rely on subclass fields.
		/// </summary>
		protected abstract IItem InitItem(NodeContainer item);

		private ArrayList innerList = new ArrayList();

		/// <summary>
		/// Initializes a new instance of the class based on the specified container holding all the items, the signature of items, as well as the endian used in the items.
		/// </summary>
		public NodePropertiesCollection(NodeContainer nodeContainer, string propertySignature, Endian endian)
		{
			this.nodeContainer = nodeContainer;
			this.endian = endian;
      // Only direct child containers with propertySignature are collected; other children are left
      // in the container but not counted.
      foreach (INode node in nodeContainer.Children)
      {
        if (node is NodeContainer)
        {
          NodeContainer nodeContainer2 = (NodeContainer)node;
          if (nodeContainer2.Signature == propertySignature)
          {
            IItem item = this.InitItem(nodeContainer2);
            this.innerList.Add(item);
            this.OnItemAdd(item);
          }
        }
      }
			nodeContainer.NodeAdded += new NodeEventHandler(NodeCountChange);
			nodeContainer.NodeRemoved += new NodeEventHandler(NodeCountChange);
		}

		private void NodeCountChange(object sender, NodeEventArgs e)
		{
			// The list changes before the child collection, so the count written here already
			// includes the added or removed property.
			EndianAwareBinaryWriter.WriteInt(this.nodeContainer.Header, 0, this.innerList.Count, this.endian);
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
		/// Always reports true, even when the item was not present.
		/// </summary>
		protected bool InnerRemove(IItem item)
		{
			this.innerList.Remove(item);
			this.nodeContainer.Children.Remove(item.Data);
			OnItemRemove(item);
			return true;
		}

		#region IList 成员
		/// <summary>
		/// Removes the property at the specified index from the collection.
		/// </summary>
		public bool RemoveAt(int index)
		{
			IItem item = this[index];
			return InnerRemove(item);
		}

		/// <summary>
		/// Gets the property at the specified index.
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
		/// Gets the number of properties in the collection.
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
	}
}
