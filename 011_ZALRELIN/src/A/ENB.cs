/*
 * Represents one device node found by id and lets callers read its properties and attached child
 * nodes. Most properties are read from the fields or through RXD by the current id, so whenever
 * the id changes (OC(string), CB) the node reloads itself with OC(). Children are held in an FNB
 * that is built on first use of NC and rebuilt by I(bool). The BB overloads and Equals decide
 * whether a node matches a vendor/device triple, a class guid, an id or another node, and FNB's
 * searches rely on them.
 */
using System;
using System.Collections.Generic;
using System.IO;

using A;
using GPK0.IO;
using ZALRELIN.Device;

namespace A {
    public partial class ENB : EVD {
        /// <summary>
        /// Ids matching these fields are compared case-insensitively in Equals; location is the KB
        /// value used there.
        /// </summary>
        private string id;
        private string description;
        private string hubId;
        private string busId;
        private string locationId;
        private string cachedHardwareId;
        private string cachedFriendlyName;
        private string cachedDriverKey;
        private string serialNumber;
        private int portNumber;
        private int busNumber;
        private int revision;
        private int deviceInstance;
        private int deviceFunction;
        /// <summary>
        /// Filled by PC without duplicates and copied out by YB.
        /// </summary>
        private List<string> excludedIds;
        private int vendorId;
        private int deviceId;
        private int subVendorId;
        /// <summary>
        /// Created lazily by NC; null until the children are first needed.
        /// </summary>
        private FNB children;

        /// <summary>
        /// Initializes a new instance of the <see cref="ENB"/> class.
        /// </summary>
        public ENB() : this( String.Empty ) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ENB"/> class.
        /// </summary>
        /// <param name="sID"></param>
        public ENB( string sID ) {
            // Created before OC() runs, so anything OC touches can already use the exclusion list.
            this.excludedIds = new List<string>();
            this.id = sID;
            this.OC();
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals( object obj ) {
            // Any EVD can match, not just ENB, since only EVD members are compared.
            var sNode = obj as EVD;
            if (null != sNode) {
                var b = String.Equals( this.id, sNode.EB, StringComparison.OrdinalIgnoreCase );
                // When SOK.BB is false, equal ids are not enough: the KB location values must also
                // match.
                if (!SOK.BB) {
                    b &= String.Equals( this.KB, sNode.KB, StringComparison.OrdinalIgnoreCase );
                }
                // Fallback match for nodes whose ids differ: same instance, description, bus
                // number, hub id and bus id. Because bus numbers are already equal here, the last
                // clause only asks for equal locations when both nodes have a non-empty KB; if
                // either is empty it is skipped.
                b = b
                        || (sNode.WB == this.WB
                            && string.Equals( this.FB, sNode.FB )
                                && sNode.GB == this.GB
                                    && string.Equals( this.IB, sNode.IB, StringComparison.OrdinalIgnoreCase )
                                    && string.Equals( this.JB, sNode.JB, StringComparison.OrdinalIgnoreCase )
                                    && (!((!String.IsNullOrEmpty( sNode.KB ) && !String.IsNullOrEmpty( this.KB ))
                                        || sNode.GB != this.GB)
                                            || string.Equals( this.locationId, sNode.KB, StringComparison.OrdinalIgnoreCase )));
                return b;
            }
            return base.Equals( obj );
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode() {
            // Equals matches ids without regard to case and can match nodes whose ids differ, so
            // every node shares one hash code to stay consistent with it.
            return 0;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString() {
            if (!String.IsNullOrEmpty( this.id )) {
                return this.id;
            }
            return base.ToString();
        }


        /// <summary>
        /// Null or empty ids are ignored, and so is the current id (ordinal compare), so OC() runs
        /// only on a real change.
        /// </summary>
        public void OC( string newId ) {
            if (!String.IsNullOrEmpty( newId )) {
                if (!string.Equals( this.id, newId )) {
                    this.id = newId;
                    this.OC();
                }
            }
        }

        /// <summary>
        /// Duplicate ids are kept out with an exact, case-sensitive check.
        /// </summary>
        public void PC( string sId ) {
            if (!this.excludedIds.Contains( sId )) {
                this.excludedIds.Add( sId );
            }
        }

        /// <summary>
        /// Reloads the properties and the attached devices.
        /// </summary>
        /// <param name="fireEvent">if set to <c>true</c> [fire event].</param>
        public void I( bool fireEvent ) {
            // The driver rescan only happens when SOK.BB is set, fireEvent is true and the node
            // has an id.
            if (SOK.BB) {
                if (fireEvent && !string.IsNullOrEmpty( this.id )) {
                    DriverInstallerUtils.RescanDrivers( this.id );
                }
            }
            this.OC();
            // On a node whose children were never built, NC creates the FNB, whose constructor
            // already builds the list, and AB then builds it a second time.
            this.NC.AB();
        }

        public IDeviceTask Z( GVD property ) {
            if (SOK.BB) {
                // Without SOK.BB nothing is changed and a TTK built with false is returned in
                // place of a running task.
                return DriverInstallerUtils.ChangeDeviceNodeState( this.id, property );
            }
            return new TTK( false, OOB.I );
        }

        public bool AB( KVD flags ) {
            // Only bit 0 of flags is passed on: for example, flags 3 gives true and flags 2 gives
            // false.
            return RXD.I( this.id, ((int)flags & 1) == 1 );
        }

        public bool hq() {
            if (SOK.BB) {
                // The search also checks the child tree recursively and returns this node itself
                // if its id is CXD.GB.
                var xNode = this.NC.I( CXD.GB, true );
                if (null != xNode) {
                    return GCE.I( this.deviceInstance, xNode.TB );
                }
            }
            return false;
        }

        /// <summary>
        /// An empty class guid means match on the exact vendor, device and sub-vendor values; any
        /// other guid ignores those numbers and checks class membership through BB(Guid).
        /// </summary>
        public virtual bool BB( Guid devClassGuid, int vendor, int device, int subvend ) {
            return (devClassGuid.CompareTo( Guid.Empty ) == 0
                        && (vendor == this.vendorId && device == this.deviceId && subvend == this.subVendorId))
                    || (devClassGuid.CompareTo( Guid.Empty ) != 0 && this.BB( devClassGuid ));
        }

        public bool BB( Guid uGuid ) {
            // Membership is first checked against every instance id listed for the class, ignoring
            // case; if none matches, the node's own class guid decides.
            var oHandle = RXD.Z( uGuid, null, true, true, true );
            foreach (var sInstanceId in oHandle) {
                if (string.Equals( sInstanceId.I, this.id, StringComparison.OrdinalIgnoreCase )) {
                    return true;
                }
            }
            return (uGuid == this.VB);
        }

        public bool BB( int vendor, int device, int subvend ) {
            return (vendor == this.vendorId
                        && device == this.deviceId && subvend == this.subVendorId);
        }

        public bool BB( int vendor, int device ) {
            return (vendor == this.vendorId && device == this.deviceId);
        }

        public bool BB( int vendor ) {
            return vendor == this.vendorId;
        }

        public bool BB( string id ) {
            // Each of the ids RXD returns for this node is compared with the argument, ignoring
            // case.
            string[] idList = RXD.I( this.id );
            foreach (var item in idList) {
                if (string.Compare( item, id, true ) == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for this node again in the list RXD returns. FNB.AB calls this when it cannot list
        /// children and retries for as long as it returns true.
        /// </summary>
        public bool CB() {
            if (!string.IsNullOrEmpty( this.id )) {
                var oHandles = RXD.I( Guid.Empty, NOB.I( 2130 ), true );
                foreach (var sInstanceId in oHandles) {
                    // This exact, case-sensitive match keeps the current id.
                    if (string.Equals( sInstanceId.I, this.id )) {
                        return true;
                    }
                    // A differently spelled id that DB accepts is adopted, and OC() reloads the
                    // node for it.
                    if (this.DB( sInstanceId.I )) {
                        this.id = sInstanceId.I;
                        this.OC();
                        return true;
                    }
                }
            }
            return false;
        }

        public bool DB( string id ) {
            // Ids that differ only in case count as the same node without building anything.
            var result = string.Equals( this.id, id, StringComparison.InvariantCultureIgnoreCase );
            if (!result) {
                // A temporary node is built for the other id so that Equals can compare location
                // and bus fields; its values come from the constructor's OC() call.
                var oNewId = new ENB( id );
                result = this.Equals( oNewId );
            }
            return result;
        }

        /// <summary>
        /// Gets the unique device identifier for the device
        /// </summary>
        public string EB {
            get {
                return this.id;
            }
        }

        /// <summary>
        /// Gets the description for the device
        /// </summary>
        public string FB {
            get {
                return this.description;
            }
        }

        public int GB {
            get {
                return this.busNumber;
            }
        }

        public int Revision {
            get {
                return this.revision;
            }
        }

        public int HB {
            get {
                return this.portNumber;
            }
        }

        public string IB {
            get {
                return this.hubId;
            }
        }

        public string JB {
            get {
                return this.busId;
            }
        }

        public string KB {
            get {
                return this.locationId;
            }
        }

        public string LB {
            get {
                return this.serialNumber;
            }
        }

        public EVD MB {
            get {
                // Looks for node CXD.DB in this node and its descendants; on a miss the node
                // reloads itself once with I(false) and searches again, and may still return null.
                var oNode = this.NC.I( CXD.DB, true );
                if (null == oNode) {
                    this.I( false );
                    oNode = this.NC.I( CXD.DB, true );
                }
                return oNode;
            }
        }

        public string NB {
            get {
                // Unlike MB, no reload is tried; a missing node gives an empty string.
                var oNode = this.NC.I( CXD.DB, true );
                if (null != oNode) {
                    return oNode.QB;
                }
                return String.Empty;
            }
        }

        public string OB {
            get {
                if (SOK.BB) {
                    var oNode = this.NC.I( CXD.DB, true );
                    if (null != oNode) {
                        return oNode.EB;
                    }
                }
                else {
                    // Without SOK.BB the value is a formatted string of instance, function, bus
                    // number and port number, not an id.
                    return String.Format( NOB.I( 4057 ), this.WB, this.XB, this.busNumber, this.portNumber );
                }
                // Reached only when SOK.BB is set and no CXD.DB node was found.
                return this.id;
            }
        }

        /// <summary>
        /// Gets the class guid for the device
        /// </summary>
        public string PB {
            get {
                return RXD.JB( this.id );
            }
        }

        /// <summary>
        /// Gets the class for the device
        /// </summary>
        public string QB {
            get {
                return RXD.KB( this.id );
            }
        }

        public string RB {
            get {
                // A null or empty result is not cached, so RXD is asked again on the next read;
                // the same holds for SB and TB.
                if (String.IsNullOrEmpty( this.cachedFriendlyName )) {
                    this.cachedFriendlyName = RXD.IB( this.id );
                }
                return this.cachedFriendlyName;
            }
        }

        public string SB {
            get {
                if (String.IsNullOrEmpty( this.cachedHardwareId )) {
                    this.cachedHardwareId = RXD.HB( this.id );
                }
                return this.cachedHardwareId;
            }
        }

        public string TB {
            get {
                if (String.IsNullOrEmpty( this.cachedDriverKey )) {
                    this.cachedDriverKey = RXD.NB( this.id );
                }
                return this.cachedDriverKey;
            }
        }

        public string UB {
            get {
                return RXD.MB( this.id );
            }
        }

        public Guid VB {
            get {
                return RXD.I( this.id );
            }
        }

        public int WB {
            get {
                return this.deviceInstance;
            }
        }

        public int XB {
            get {
                return this.deviceFunction;
            }
        }

        /// <summary>
        /// Gets the excluded ids
        /// </summary>
        public string[] YB {
            get {
                // Returns a copy, so callers cannot change the exclusion list through it.
                return this.excludedIds.ToArray();
            }
        }

        public int ZB {
            get {
                return this.vendorId;
            }
        }

        public int AC {
            get {
                return this.deviceId;
            }
        }

        public int CC {
            get {
                return this.subVendorId;
            }
        }

        /// <summary>
        /// Gets the drive letters for all valid mapped drives for this device
        /// </summary>
        public DriveInfo[] EC {
            get {
                return RXD.I( this.EB );
            }
        }

        /// <summary>
        /// Gets the drive letters for all mapped drive letters for this device
        /// </summary>
        public DriveInfo[] FC {
            get {
                return RXD.Z( this.EB );
            }
        }

        public DeviceNodeStatus GC {
            get {
                RXD.MXD status = RXD.I( this.id );
                return status;
            }
        }

        public bool HC {
            get {
                DeviceNodeStatus statusCode = this.GC;
                // Every status other than these four counts as present and usable.
                return statusCode != DeviceNodeStatus.DeviceNotThere
                    && statusCode != DeviceNodeStatus.Disabled
                    && statusCode != DeviceNodeStatus.HeldForEject
                    && statusCode != DeviceNodeStatus.WillBeRemoved;
            }
        }

        public IVD IC {
            get {
                RXD.KXD info = RXD.I( this.id );
                return info;
            }
        }

        public JVD JC {
            get {
                RXD.IXD ixd;
                // If the lookup fails, Unknown is returned.
                if (RXD.I( this.id, out ixd )) {
                    return ixd.I;
                }
                return JVD.Unknown;
            }
        }

        public HVD LC {
            get {
                return RXD.I( this.id );
            }
        }

        /// <summary>
        /// Gets the connected devices
        /// </summary>
        public FNB NC {
            get {
                // The FNB constructor builds the child list at once, so the first read of NC
                // queries the attached devices.
                if (null == this.children) {
                    this.children = new FNB( this );
                }
                return this.children;
            }
        }

        /// <summary>
        /// The interface member returns the same lazily built collection as NC.
        /// </summary>
        FVD EVD.NC {
            get {
                return this.NC;
            }
        }
    }
}
