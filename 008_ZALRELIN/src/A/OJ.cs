/*
 * Drives one connect attempt for a device through I: it queries the device version, opens the
 * connection, sends one more request through device.WB, and finally loads media information.
 * Failed passes are retried up to three times, with pauses and a reset between them. Each stage
 * and outcome is written to the data collector taken from the task, and the final link result is
 * stored back on the task when the run ends. Reset sets the shared resetting flag, which makes
 * later failed version queries in QueryDeviceVersion retry before giving up.
 */
using System;
using ZALRELIN.Common.DataCollect;
using ZALRELIN.Common.DataCollect.DriverConnect;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Device.Connection;

namespace A
{
    internal class OJ : RLK
    {
        private UF device;
        private PE task;
        private WYD collector;
        private ZYD linkResult;
        /// <summary>
        /// Set by Reset and never cleared in this class, so once any reset has run, every later
        /// failed version query is retried.
        /// </summary>
        private bool resetting;

        /// <summary>
        /// Creates the connect request for a device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="task"></param>
        public OJ(UF device, PE task)
        {
            this.device = device;
            this.task = task;
            linkResult = task.ED;
            // The collector may be null, and several writes below check for that before using it.
            collector = ET.I(task);
        }

        /// <summary>
        /// Runs the connect loop.
        /// </summary>
        protected override bool I(object state)
        {
            // Returns false at once, without touching the collector or the link result, when QB is
            // already set.
            if (QB)
            {
                return false;
            }

            bool result = false;
            int attempt = 0;
            // The pause before opening the connection is always 0 for tasks whose GD is not
            // Reconnect. For reconnect tasks it is 500 ms on the first pass and 2000 ms once a
            // pass has failed.
            int retryDelay = 500;
            bool hasDialog = false;
            bool dialogDismissed = false;
            TFE deviceInfo = task.ZD;

            if (collector != null)
            {
                FYD.I(task, ConnectionDataCollectorKeys.PhoneVersion, deviceInfo.NU.ToString());
            }

            // Runs only once unless the EB handler continues; every other path reaches the break
            // at the end of the loop body.
            while (true)
            {
                try
                {
                    FYD.Z(collector, SO.I(UN.I(4725), device.WB.HC));
                    FYD.I(collector, ConnectionDataCollectorKeys.EqulifyType, device.WB.HC);

                    // Trace with three failed version queries: pass 0 only counts up, pass 1 logs,
                    // sends the extra request and resets, and pass 2 counts up again. attempt then
                    // reaches 3 and the loop ends.
                    while (attempt < 3 && !QB)
                    {
                        Log(SO.I(UN.I(4756), attempt.ToString()), NUK.Trace);
                        if (attempt > 0 && collector != null)
                        {
                            FYD.Z(collector, SO.I(UN.I(4779), attempt.ToString()));
                        }

                        try
                        {
                            // Set after the first pass in which the version query succeeded but a
                            // later stage failed, so the next pass first shows the retry stage and
                            // calls device.WB.ZH before querying again.
                            if (hasDialog)
                            {
                                Log(UN.I(4812), NUK.Trace);
                                bool shown = CE(UN.I(4841), TNK.Retry);
                                bool startp = device.WB.ZH(this);
                                hasDialog = false;
                            }

                            if (QB)
                            {
                                break;
                            }

                            bool checkModel = QueryDeviceVersion(collector);
                            if (checkModel)
                            {
                                DE(0, 0.2);

                                if (QB)
                                {
                                    break;
                                }

                                if (task.GD != YYD.Reconnect)
                                {
                                    retryDelay = 0;
                                }
                                QE(retryDelay);
                                DE(20, 0.2);
                                if (QB)
                                {
                                    break;
                                }

                                bool result2 = OpenConnection(collector, deviceInfo);
                                if (result2)
                                {
                                    DE(40, 0.2);

                                    LSC.Z(device);
                                    if (QB)
                                    {
                                        break;
                                    }

                                    // When KE reports true for this request, the pass starts over
                                    // without counting an attempt.
                                    if (KE(device.WB.GZ((BKK)null, YN.I), 0d))
                                    {
                                        // Try again!
                                        continue;
                                    }

                                    FYD.Z(collector, ConnectionDataCollectorKeys.RIM_OS_VERSION.ToString(), device.WB.QC);
                                    if (QB)
                                    {
                                        break;
                                    }

                                    // Media detection is tried only when FB on the connection's I,
                                    // cast to XL, is true. Otherwise code 6 and the stage code are
                                    // recorded and the pass counts as failed.
                                    if (((XL)device.PC.I).FB)
                                    {
                                        if (DetectMediaConnection(collector))
                                        {
                                            result = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (collector != null)
                                        {
                                            FYD.I(collector, 6, UN.I(4862));
                                        }
                                        LSC.I = StageCode.TLV_OPERATION_SESSION_EXISTS;
                                    }
                                }
                                // After a good version query, a failed pass increments attempt
                                // here and, unless it just became 1, once more at the shared
                                // increment below. Example: a failed second pass moves attempt
                                // from 1 to 3, which ends the loop.
                                attempt++;
                                retryDelay = 2000;
                                // The first such failure skips the 2000 ms pause below and goes
                                // straight to the retry pass.
                                if (attempt == 1)
                                {
                                    hasDialog = true;
                                    continue;
                                }
                            }
                            else if (!QB && attempt > 0 && !dialogDismissed)
                            {
                                // Reached only when the version query failed on a pass after the
                                // first, and only once per run because dialogDismissed is then
                                // set. A failed reset ends the retry loop.
                                Log(UN.I(4899), NUK.Information);
                                dialogDismissed = true;
                                bool dismissed = KE(device.WB.GZ(BKH.None, (BKK)null, YN.I), 0d);
                                if (!Reset())
                                {
                                    break;
                                }
                            }
                        }
                        catch (KB)
                        {
                            // A KB during a pass is recorded and the pass counts as failed; an OB
                            // is recorded the same way and also forces a reset.
                            if (collector != null)
                            {
                                FYD.AB(collector, UN.I(4938));
                            }
                        }
                        catch (OB)
                        {
                            if (collector != null)
                            {
                                FYD.Z(collector, UN.I(4971));
                            }

                            if (!Reset())
                            {
                                break;
                            }
                        }

                        // Counts every pass that neither broke nor continued, followed by a 2000
                        // ms pause unless QB became set.
                        attempt++;
                        if (QB)
                        {
                            break;
                        }
                        QE(2000);
                    }
                }
                catch (EB)
                {
                    Log(UN.I(5004), NUK.Error);
                    // An EB on the very first pass can resume the loop if KE of collector.AE(true)
                    // is true. attempt becomes 1 here, so this can happen only once.
                    if (!QB && attempt == 0 && collector != null)
                    {
                        if (KE(collector.AE(true), 0d))
                        {
                            // Connection timeout pop-up, should continue to try to connect.
                            attempt++;
                            continue;
                        }
                    }
                    // Any other EB ends the run with the link result set to Cancel.
                    linkResult = ZYD.Cancel;
                }
                catch (MB)
                {
                    Log(UN.I(5033), NUK.Error);
                    linkResult = ZYD.Unauthorized;
                }
                catch (KB)
                {
                    Log(UN.I(4938), NUK.Error);
                }
                catch (Exception ex)
                {
                    Log(ex.ToString(), NUK.Error);
                    // Rethrown after logging, so for these exceptions the link result below is
                    // never written to the task.
                    throw;
                }
                break;
            }

            // A task whose ED is ResetConnection always reports Success here, whatever the passes
            // assigned.
            if (task.ED == ZYD.ResetConnection)
            {
                linkResult = ZYD.Success;
            }
            FYD.I(task, ConnectionDataCollectorKeys.LinkResult, linkResult.ToString());

            // True only when DetectMediaConnection succeeded; every other ending returns false.
            return result;
        }

        /// <summary>
        /// Resets the device connection, retrying once when the device asks for it.
        /// </summary>
        /// <returns></returns>
        public bool Reset()
        {
            resetting = true;
            RLK request = device.WB.GZ(string.Empty, AKH.Reset, (BKK)null, YN.I);
            bool result = KE(request, UN.I(5066), TNK.Reset, 0d);

            WFE status = DT.I;
            // Link status is recorded only for reconnect tasks. Otherwise status keeps DT.I, and
            // the second write is skipped when that is null.
            if (device.AC.GD == YYD.Reconnect)
            {
                status = device.NC.XU;
                FYD.I(status, ConnectionDataCollectorKeys.LinkStatus.ToString(), request.QC, WP.I(device.WB.JC, UN.I(5093), request.CB));
            }

            // When the first reset request's QC is 8, the method waits 3 s and sends the reset
            // once more. The returned value is then the second request's outcome.
            if (request.QC == 8)
            {
                QE(3000);
                request = device.WB.GZ(string.Empty, AKH.Reset, (BKK)null, YN.I);
                result = KE(request, UN.I(5066), TNK.Reset, 0d);
                if (status != null)
                {
                    FYD.I(status, ConnectionDataCollectorKeys.LinkStatus.ToString(), request.QC, WP.I(device.WB.JC, UN.I(5093), request.CB));
                }
            }
            return result;
        }

        /// <summary>
        /// Queries the device version.
        /// </summary>
        /// <param name="log"></param>
        /// <returns>true on success or false to retry</returns>
        private bool QueryDeviceVersion(WYD log)
        {
            Log(UN.I(5096), NUK.Trace);

            bool shown = CE(UN.I(5127), TNK.Version);
            bool result = device.WB.YH(this);

            if (log != null)
            {
                // Records code 0 on success and 1 on failure.
                FYD.I(log, result ? 0 : 1, UN.I(5150));
            }

            // Example: with resetting set and a failing query, YH is called at most three times in
            // total, two of them after 1 s pauses. The extra tries stop early once WE is false.
            if (resetting && !result)
            {
                // We were resetting the device, and this may have cause us to race
                // ahead and try to query the device before it was ready, let's hold
                // on and try again.
                for (int index = 0; index <= 1 && WE; index++)
                {
                    QE(1000);
                    result = device.WB.YH(this);
                    if (result)
                    {
                        if (log != null)
                        {
                            FYD.I(log, 0, UN.I(5175));
                        }
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Connect to the device.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool OpenConnection(WYD log, TFE info)
        {
            bool shown = CE(UN.I(5228), TNK.Connect);
            bool result = device.PC.Z(this, info.GU);
            if (log != null)
            {
                // Records code 2 on failure and 0 on success.
                FYD.I(log, !result ? 2 : 0, UN.I(5253));
            }

            if (!result)
            {
                // It's possible the device just took a while to come back, wait
                // for a second or so and try again before we fail.
                int attempt = 0;
                // Up to three more tries (attempt 0, 1, 2), so at most four calls to device.PC.Z
                // and about 3 s of waiting, stopping early once QB is set.
                while (attempt <= 2 && !QB)
                {
                    QE(1000);
                    result = device.PC.Z(this, info.GU);
                    if (result)
                    {
                        if (log != null)
                        {
                            FYD.I(log, 0, UN.I(5302));
                        }
                        break;
                    }
                    attempt++;
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the device's media information and switches the connection over when it succeeds.
        /// </summary>
        /// <returns></returns>
        private bool DetectMediaConnection(WYD log)
        {
            bool result = false;
            bool shown = CE(UN.I(5363), TNK.Detect);
            // Records code 4 when this first request fails, code 5 when the second fails, and 0
            // when both succeed.
            bool x = KE(device.NC.KB((BKK)null, YN.I), 0d);
            if (log != null)
            {
                FYD.I(log, !x ? 4 : 0, UN.I(5363));
            }

            if (x)
            {
                DE(60, 0.2);

                bool openResult = KE(device.YB.KB((BKK)null, YN.I), 0d);
                if (openResult)
                {
                    DE(80, 0.2);
                    // On success, the connection's nl is pointed at device.WB.GZ and the link
                    // result becomes Service before true is returned.
                    device.PC.nl = device.WB.GZ;
                    linkResult = ZYD.Service;
                    bool shownUi = CE(UN.I(5380), TNK.Complete);
                    result = true;
                    if (log != null)
                    {
                        FYD.I(log, 0, UN.I(5397));
                    }
                    return result;
                }
                else
                {
                    if (log != null)
                    {
                        FYD.I(log, 5, UN.I(5412));
                    }

                    device.PC.I.HB();
                }
            }

            return result;
        }

        /// <summary>
        /// Writes a log entry and adds it to the data collector.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="level"></param>
        public void Log(string s, NUK level)
        {
            // Always written through OUK.I; the collector copy is added only when a collector
            // exists.
            OUK.I(s, level);
            if (collector != null)
            {
                FYD.I(collector, level, s);
            }
        }

        /// <summary>
        /// The result of the connect request.
        /// </summary>
        public ZYD LinkResult
        {
            get
            {
                return linkResult;
            }
        }
    }
}
