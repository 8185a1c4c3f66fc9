/*
 * Overwrites the device's free space through AfcConnection. Wipe fills a working directory with
 * large piece files in one or more passes, tops up any space left with random bytes, deletes the
 * directory after each pass, and reports progress and a final status through an LMJ. Stop can be
 * called from another thread: it sets a flag that Wipe checks between pieces and phases, cancels
 * the current fill write, and deletes the working directory in the background. The afc field is
 * replaced whenever a connection is reopened, so every step reads it afresh.
 */
using System;
using A;
using System.Threading;
using System.Collections.Generic;

namespace A {
    using System;

    using System.IO;

    using System.Threading;

    class SecureEraser {
        private NLJ device;

        private AfcConnection afc;

        private const string WipeDataDir = "/ws_wipedata";

        /// <summary>
        /// Captured once in the constructor from device.ln(). Piece sizes for every phase are
        /// computed from this value, while the top-up after each phase queries device.ln() again.
        /// </summary>
        private long freeSpace;

        private List<GLJ> phases;

        /// <summary>
        /// Read by Wipe between pieces and phases, and reset only at the start of Wipe.
        /// </summary>
        private bool stopRequested = false;

        public SecureEraser(NLJ dev) {

            this.device = dev;

            // This connection uses the root chosen by JLJ.Sung. Connections opened later inside
            // Wipe use the same root.
            this.afc = new AfcConnection(this.device, JLJ.Sung);

            this.phases = new List<GLJ>();

            this.freeSpace  = this.device.ln();            

        }

        /// <summary>
        /// Disposes whichever connection Wipe last opened, since afc is replaced on reconnect.
        /// </summary>
        ~SecureEraser() {

            this.afc.Dispose();

        }

        public void DeleteWipeData() {

            if (this.afc != null) {

                bool bb = this.afc.DeleteDirectory(WOJ.I(9574));

            }

        }

        /// <summary>
        /// Deletion runs on a background thread so Stop returns at once. Wipe also deletes the
        /// directory itself once its loop ends.
        /// </summary>
        public void Stop() {

            try {

                this.stopRequested = true;
                this.afc.Stop(true);
                Thread thread = new Thread(new ThreadStart(this.DeleteWipeData));
                thread.IsBackground = true;
                thread.Start();

            } catch (Exception ex) {
                VPK.I(WOJ.I(22540) + ex.Message, UPK.DBG);
            }
        }

        /// <summary>
        /// Phase list by level: Low and unlisted levels write GLJ.Zero, Medium writes GLJ.AAA, and
        /// High writes GLJ.Zero, GLJ.One and GLJ.Random. pc.SC ends as Cancelled after a stop,
        /// otherwise Success or Failed from bb.
        /// </summary>
        public bool Wipe(ZALRELIN.Device.WipeLevel level, LMJ pc, ZALRELIN.Device.BELVORIA.WipeType type = ZALRELIN.Device.BELVORIA.WipeType.WipeAll) {

            this.stopRequested = false;

            bool bb = true;

            try {

                pc.JC(1);

                switch (level) {

                        case ZALRELIN.Device.WipeLevel.Low:

                        phases.Add(GLJ.Zero);

                        break;

                        case ZALRELIN.Device.WipeLevel.Medium:

                        phases.Add(GLJ.AAA);

                        break;

                        case ZALRELIN.Device.WipeLevel.High:

                        phases.Add(GLJ.Zero);

                        phases.Add(GLJ.One);

                        phases.Add(GLJ.Random);

                        break;

                        default:

                        phases.Add(GLJ.Zero);

                        break;

                }

                if (phases.Count > 0) {

                    // Space is split into the fewest pieces of at most 11 GiB, each one byte
                    // larger than an even share. Example: 30 GiB free gives 30/11 = 2, so 3 pieces
                    // of 10 GiB plus one byte. With High's three phases, perPhasePercent is 33 and
                    // each piece gets a StepPercent of 11.
                    long pieceSize = 11L * 1024 * 1024 * 1024;

                    int filePieceCount = (int)(this.freeSpace / pieceSize) + 1;

                    long fileLength = this.freeSpace / filePieceCount + 1;

                    int totalCount = phases.Count;

                    int perPhasePercent = 100 / totalCount;

                    int nStep = 0;
                    int nFileProccess = perPhasePercent / filePieceCount;
                    string strFilename = string.Empty;
                    // Any leftover working directory is removed before the first phase.
                    bool bExist = this.afc.DeleteDirectory(WOJ.I(9574));
                    foreach (GLJ phase in phases) {

                        if (this.stopRequested == true) {

                            this.afc.Stop(true);

                            break;

                        }

                        bb = this.afc.CreateDirectory(WOJ.I(9574));

                        if (bb == false) {

                            break;

                        }

                        // GLJ.AAA always uses 200 pieces of freeSpace/200 + 1 bytes. The step
                        // percent is then set per piece to 1 for odd indexes and 0 for even ones,
                        // so only odd pieces send their single report from WriteFillFile.
                        if (phase == GLJ.AAA) {

                            filePieceCount = 200;
                            fileLength = this.freeSpace / filePieceCount + 1;
                            nFileProccess = perPhasePercent / filePieceCount;

                        }

                        for (int i = 0; i < filePieceCount; ++i) {

                            if (this.stopRequested == true) {

                                this.afc.Stop(true);

                                break;

                            }

                            if (phase == GLJ.AAA) {

                                nFileProccess = 0;

                                // Pieces 0 to 9 get names from a fixed table; later pieces get a
                                // name built around i.
                                if (i < 10) {

                                    String nBit = String.Empty;
                                    switch(i) { 
                                            case 0:
                                            nBit = WOJ.I(9870);
                                            break;
                                            case 1:
                                            nBit = WOJ.I(18176);
                                            break;
                                            case 2:
                                            nBit = WOJ.I(22587);
                                            break;
                                            case 3:
                                            nBit = WOJ.I(22614);
                                            break;
                                            case 4:
                                            nBit = WOJ.I(22657);
                                            break;
                                            case 5:
                                            nBit = WOJ.I(22670);
                                            break;
                                            case 6:
                                            nBit = WOJ.I(22711);
                                            break;
                                            case 7:
                                            nBit = WOJ.I(22742);
                                            break;
                                            case 8:
                                            nBit = WOJ.I(22767);
                                            break;
                                            case 9:
                                            nBit = WOJ.I(22802);
                                            break;
                                            default:
                                            nBit = WOJ.I(22821);
                                            break;

                                    }

                                    strFilename = (WOJ.I(22846) + nBit);

                                }

                                else {

                                    strFilename = (((WOJ.I(22873) + i.ToString()) + WOJ.I(22908)));

                                }

                                if ((i % 2) != 0) {

                                    nFileProccess = 1;

                                }

                                else {

                                    nFileProccess = 0;

                                }

                            }

                        else {
                                strFilename = WOJ.I(22917) + i.ToString();

                            }

                            // A failed piece does not end the loop. bb stays false once any piece
                            // has failed.
                            bb = this.WritePiece(strFilename, phase, fileLength, pc, nFileProccess, i, nStep, perPhasePercent) && bb;

                        }

                        // After the pieces, free space is read again. Any remainder is written as
                        // one random buffer of that size to a further file, over a freshly
                        // reopened connection.
                        long nFreeSize = 0;

                        nFreeSize = this.device.ln();

                        if (nFreeSize > 0L && !this.stopRequested) {

                            strFilename = WOJ.I(22966);
                            // The connection is reopened on the same root, with a one-second
                            // gap between closing and opening.
                            this.afc.Dispose();
                            Thread.Sleep(1000);
                            this.afc = new AfcConnection(this.device, JLJ.Sung);
                            // The buffer is allocated in memory at the full remaining size, cast
                            // to int.
                            byte[] oBuf = PPJ.I((int)(nFreeSize));
                            Random oRd = new Random((Guid.NewGuid().GetHashCode()));
                            oRd.NextBytes(oBuf);
                            bool bResultWrite = this.afc.WriteFile(strFilename, oBuf);
                        }

                        string msgprocess;

                    {

                        VPK.I(WOJ.I(23023), UPK.DBG);

                        //End of writing
                        bExist = this.afc.DeleteDirectory(WOJ.I(9574));

                        // If deletion fails, the connection is reopened after a one-second pause
                        // and deletion is retried once. A second failure logs, sets bb false and
                        // ends all phases.
                        if (bExist == false) {

                            this.afc.Dispose();

                            Thread.Sleep(1000);

                            this.afc = new AfcConnection(this.device, JLJ.Sung);

                            bExist = this.afc.DeleteDirectory(WOJ.I(9574));

                            if (bExist == false) {

                                VPK.I(WOJ.I(23068), UPK.DBG);

                                bb = false;

                                break;

                            }

                        }

                        VPK.I(WOJ.I(23131), UPK.DBG);
                        // Progress after each completed phase is perPhasePercent times the number
                        // of phases done, for example 33, 66 and 99 for High.
                        nStep++;

                        Thread.Sleep(1000);

                        pc.JC((perPhasePercent * nStep));

                        msgprocess = WOJ.I(23172) + phase.ToString() + WOJ.I(23205) + nStep.ToString() + WOJ.I(23228);
                        VPK.I(msgprocess, UPK.DBG);

                        if (this.stopRequested == true) {

                            bb = false;

                            break;

                        }

                    }

                    }

                }

                else {

                    return false;

                }

            }

            catch (Exception ex) {

                VPK.I(WOJ.I(23257) + ex.Message, UPK.DBG);

                bb = false;

            }

            // After all phases, or after an exception, progress jumps to 90. The working directory
            // is deleted once more whatever its state, and 100 is reported before the status is
            // set.
            pc.JC(90);

            bool nState = this.afc.DeleteDirectory(WOJ.I(9574));

            VPK.I(WOJ.I(23302), UPK.DBG);

            pc.JC(100);

            if (!this.stopRequested) {

                if (bb) {

                    pc.SC = IHK.Success;

                }

                else {

                    pc.SC = IHK.Failed;

                }

            }

            else {

                pc.SC = IHK.Cancelled;

            }

            return bb;

        }

        /// <summary>
        /// When device.Z.Major is above 5, uploads a local folder built from Filename and a fixed
        /// name to a fixed device path. LNJ.Z is then called regardless of Major and its result is
        /// ignored. Exceptions are logged and give false.
        /// </summary>
        private bool UploadFolder(string Filename) {

            bool bb = true;

            try {

                if (this.device.Z.Major > 5) {

                    String strSourceDir = String.Empty;

                    strSourceDir = Path.Combine(Filename, (WOJ.I(9705)));

                    bb = this.afc.UploadDirectory(strSourceDir, WOJ.I(7949));

                }

                bool bI = LNJ.Z(this.device.Z);

            }

            catch (Exception ex) {

                VPK.I(WOJ.I(9813) + ex.Message, UPK.DBG);

                bb = false;

            }

            return bb;

        }

        /// <summary>
        /// Wraps WriteFillFile so that an exception from one piece is logged with the piece's name
        /// and size and becomes false, instead of ending Wipe's phase loop.
        /// </summary>
        private bool WritePiece(string Filename, GLJ mode, long Size, LMJ pc, int StepPercent, int PieceIndex, int nStep, int nPerPhasePercent) {

            bool bb = true;

            try {

                bb = this.afc.WriteFillFile(Filename, mode, Size, pc, StepPercent, PieceIndex, nStep, nPerPhasePercent);

            }

            catch (Exception ex) {

                VPK.I(WOJ.I(23353) + Filename + WOJ.I(23376) + ex.Message + WOJ.I(23395) + Size.ToString(), UPK.DBG);

                bb = false;

            }

            return bb;

        }

    }

}
