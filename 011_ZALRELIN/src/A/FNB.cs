using System;
using System.Collections;
using System.Collections.Generic;

using A;
using GPK0.IO;

namespace A {
    public class FNB : FVD, ICollection, IEnumerable {

        /// <summary>
        /// May be null, and then AB does nothing and the searches look only at the list.
        /// </summary>
        EVD owner;
        List<EVD> nodes;

        /// <summary>
        /// Initializes a new instance of the <see cref="FNB"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public FNB( EVD node ) {
            this.owner = node;
            this.nodes = new List<EVD>();
            this.AB();
        }

        /// <summary>
        /// Rebuilds the list of devices attached to the owner node
        /// </summary>
        public void AB() {
            if (null != this.owner) {
                // Locks on the list's SyncRoot so the searches never see the list part-way through
                // a rebuild.
                lock (this.SyncRoot) {
                    // Create a table of the start items 
                    var nodeHash = new Dictionary<string, EVD>();
                    // Keeps the old nodes by id so devices still attached are reused, not rebuilt.
                    // When ids repeat, the first one wins.
                    foreach (var item in this.nodes) {
                        if (!nodeHash.ContainsKey( item.EB )) {
                            nodeHash.Add( item.EB, item );
                        }
                    }
                    // Clear the list of references
                    this.nodes.Clear();

                    // Locate any devices attached to this one                     
                    while (true) {
                        // A null result means the owner's id could not be resolved. CB then tries
                        // to find the owner's current id, and the loop asks again.
                        var oHandles = RXD.I( this.owner.EB, true );
                        if (null != oHandles) {
                            foreach (var oHandle in oHandles) {
                                // Get the id for the device 
                                var sId = RXD.I( oHandle );
                                if (!String.IsNullOrEmpty( sId )) {
                                    EVD oNode;
                                    // A reused node is refreshed without raising the refresh
                                    // request.
                                    if (nodeHash.TryGetValue( sId, out oNode )) {
                                        // Reuse the existing item and refresh it 
                                        oNode.I( false );
                                    }
                                    else {
                                        oNode = new ENB( sId );
                                    }
                                    this.nodes.Add( oNode );
                                }
                            }
                            // Stops after one successful listing. The loop repeats only after CB
                            // has found a new id.
                            break;
                        }
                        else {
                            if (!this.owner.CB()) {
                                // Gives up when the owner cannot be found again, and the list
                                // stays empty.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If a device list has been initialised then it will be possible to locate 
        /// a specific device based upon its id name
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="what">Whether to search child nodes.</param>
        public EVD I( string id, bool what ) {
            // get device at this node if set 
            if (null != this.owner) {
                // Checks the owner before the children. The id match ignores case.
                if (String.Equals( this.owner.EB, id, StringComparison.OrdinalIgnoreCase )) {
                    return this.owner;
                }
            }
            lock (this.SyncRoot) {
                foreach (EVD item in this.nodes) {
                    // Searches depth first, so a direct child that matches is preferred only over
                    // the later siblings' subtrees. Reading NC on a child builds its child list if
                    // it has none yet.
                    if (String.Compare( item.EB, id, true ) == 0) {
                        return item;
                    }
                    else if (what) {
                        // search child 
                        EVD oChild = item.NC.I( id, what );
                        if (null != oChild) {
                            return oChild;
                        }
                    }
                }
            }
            return null;
        }

        public EVD I( int vendor, int device, int subVendor, bool what ) {
            // get device at this node if set 
            if (null != this.owner) {
                if (this.owner.BB( vendor, device, subVendor )) {
                    return this.owner;
                }
            }
            lock (this.SyncRoot) {
                foreach (EVD item in this.nodes) {
                    if (item.BB( vendor, device, subVendor )) {
                        return item;
                    }
                    else if (what) {
                        // search child 
                        EVD oChild = item.NC.I( vendor, device, subVendor, what );
                        if (null != oChild) {
                            return oChild;
                        }
                    }
                }
            }
            return null;
        }

        public EVD I( Guid devClassGuid, int vendor, int device, int subvend, bool what ) {
            // get device at this node if set 
            if (null != this.owner) {
                if (this.owner.BB( devClassGuid, vendor, device, subvend )) {
                    return this.owner;
                }
            }
            lock (this.SyncRoot) {
                foreach (EVD item in this.nodes) {
                    if (item.BB( devClassGuid, vendor, device, subvend )) {
                        return item;
                    }
                    else if (what) {
                        // search child 
                        EVD oChild = item.NC.I( devClassGuid, vendor, device, subvend, what );
                        if (null != oChild) {
                            return oChild;
                        }
                    }
                }
            }
            return null;
        }

        public EVD I( Guid devClassGuid, bool what ) {
            return this.I( devClassGuid, what, true );
        }

        public EVD I( Guid devClassGuid, bool what, bool errorIfOnNull ) {
            // get device at this node if set 
            if (null != this.owner) {
                if (devClassGuid == this.owner.VB) {
                    return this.owner;
                }
            }
            lock (this.SyncRoot) {
                foreach (EVD item0 in this.nodes) {
                    // Every child is cast to ENB, so a child of another EVD type throws
                    // InvalidCastException here.
                    var item = (ENB)item0;
                    if (item.VB == devClassGuid) {
                        return item;
                    }
                    else if (what) {
                        // search child 
                        EVD oChild = item.NC.I( devClassGuid, what, false );
                        if (null != oChild) {
                            return oChild;
                        }
                    }
                }
                // if the search fails and device class is not empty use the 
                // devices of the class and search for them by id 
                if (errorIfOnNull) {
                    // An empty guid skips the fallback search by class members.
                    if (Guid.Empty != devClassGuid) {
                        var oHandles = RXD.Z( devClassGuid, null, true, true, true );
                        foreach (var oHandle in oHandles) {
                            // return this object if the id is the same 
                            if (null != this.owner) {
                                if (string.Equals( oHandle.I, this.owner.EB, StringComparison.OrdinalIgnoreCase )) {
                                    return this.owner;
                                }
                            }
                            // search the list of child devices
                            EVD oChild = this.I( oHandle.I, true );
                            if (null != oChild) {
                                return oChild;
                            }
                        }
                    }
                }
            }
            return null;
        }


        #region ICollection implementation 
        [System.Runtime.CompilerServices.IndexerName( "Z" )]
        public EVD this[ int i ] {
            get {
                // Reads without the lock, so a rebuild running at the same time can change what an
                // index points to.
                return this.nodes[ i ];
            }
        }

        public void CopyTo( Array array, int index ) {
            lock (this.SyncRoot) {
                ((ICollection)this.nodes).CopyTo( array, index );
            }
        }

        public EVD[] hr() {
            // Copies without the lock, unlike CopyTo.
            return this.nodes.ToArray();
        }

        public int Count {
            get {
                return this.nodes.Count;
            }
        }

        public bool IsSynchronized {
            get {
                return ((ICollection)this.nodes).IsSynchronized;
            }
        }

        public object SyncRoot {
            get {
                // This is the list's own SyncRoot, so outside code that locks on it also blocks
                // rebuilds and searches.
                return ((ICollection)this.nodes).SyncRoot;
            }
        }

        public IEnumerator GetEnumerator() {
            return this.nodes.GetEnumerator();
        }
        #endregion
    }
}
