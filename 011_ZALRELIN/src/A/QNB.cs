using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace A {
	
	internal class QNB : ITK
	{
		private string packageKey;
		private string archivePath;
		private string target = string.Empty;
		private int entryNumber = -1;
		private string status = string.Empty;
		private string comment = string.Empty;
		private string sourceFolder = string.Empty;
		private string firstNote = string.Empty;
		private string secondNote = string.Empty;
		private Dictionary<string, object> knownKeys = new Dictionary<string, object>();
		
		public QNB(string I, int Z, string AB, string BB, string CB)
		{
			this.target = this.EscapeTarget(I);
			this.entryNumber = Z;
			this.sourceFolder = AB;
			this.firstNote = BB;
			this.secondNote = CB;
		}
		
		/// <summary>
		/// ey is the address for the existing-entry query, Z the address for the upload.
		/// </summary>
		public static readonly string ey = NOB.I(12026);
		public static readonly string Z = NOB.I(12178);
		
		/// <summary>
		/// Built on every read and created if missing; backslashes in the target become '-', so a
		/// target a\b gives the subfolder a-b.
		/// </summary>
		private string WorkFolder
		{
			get
			{
				string root = GMK.Z;
				string folder = Path.Combine(root, NOB.I(11418));
				folder = Path.Combine(folder, this.target.Replace('\\', '-'));
				if (!Directory.Exists(folder))
				{
					DirectoryInfo created = Directory.CreateDirectory(folder);
				}
				return folder;
			}
		}
		
		protected override bool I(object I)
		{
			if (!this.QueryExisting())
			{
				return false;
			}
			if (!this.Package(this.sourceFolder, this.WorkFolder))
			{
				return false;
			}
			// An empty key, or one the server already lists, stops the run before the upload.
			if (string.IsNullOrEmpty(this.packageKey) || this.knownKeys.ContainsKey(this.packageKey))
			{
				return false;
			}
			if (!this.Upload())
			{
				return false;
			}
			return true;
		}
		
		private string EscapeTarget(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				return value.Replace('&', '#');
			}
			return value;
		}
		
		private bool Upload()
		{
			List<DOB> fields = new List<DOB>();
			fields.Add(new DOB(NOB.I(11152), this.target));
			fields.Add(new DOB(NOB.I(11445), this.status));
			fields.Add(new DOB(NOB.I(136), this.comment));
			// Three parts derived from the target by RXD.Z, RXD.I and RXD.AB.
			fields.Add(new DOB(NOB.I(9987), RXD.Z(this.target)));
			fields.Add(new DOB(NOB.I(5357), RXD.I(this.target)));
			fields.Add(new DOB(NOB.I(11165), RXD.AB(this.target)));
			fields.Add(new DOB(NOB.I(11170), this.entryNumber.ToString()));
			fields.Add(new DOB(NOB.I(11452), this.firstNote));
			fields.Add(new DOB(NOB.I(11467), this.packageKey));
			fields.Add(new DOB(NOB.I(11488), this.secondNote));
			string fileName = Path.GetFileName(this.archivePath);
			fields.Add(new DOB(NOB.I(11507), fileName));
			// The archive built in Package is sent as a file field, with its file name in a
			// separate field.
			fields.Add(new EOB(NOB.I(11524), this.archivePath));
			GOB request = new GOB(QNB.Z, true, true, fields.ToArray());
			// On failure the server response is kept as the error text, and the method
			// returns false.
			bool sent = base.UE(request);
			if (!sent)
			{
				if (request.VF != null)
				{
					base.CB = request.VF.ToString();
				}
			}
			return sent;
		}

		private bool QueryExisting()
		{
			string address = QNB.ey;
			// A target and a number other than -1 are both required; -1 is also the field's
			// initial value.
			if (string.IsNullOrEmpty(this.target))
			{
				base.CB = NOB.I(11545);
				return false;
			}
			if (this.entryNumber == -1)
			{
				base.CB = string.Format(NOB.I(11582), this.entryNumber);
				return false;
			}
			DOB[] fields = new DOB[] {new DOB(NOB.I(11152), this.target), new DOB(NOB.I(11170), this.entryNumber.ToString())};
			GOB request = new GOB(address, true, true, fields);
			bool received = base.UE(request);
			JObject response = request.VF;
			if (!received || response == null)
			{
				return false;
			}
			object result = response.SelectToken(NOB.I(11615));
			// When HQB.I matches the result token against a fixed string, the query fails with its
			// own error text.
			if (HQB.I(result.ToString(), NOB.I(737)))
			{
				base.CB = NOB.I(11638);
				return false;
			}
			JArray items = CRB.I(response.SelectToken(NOB.I(11681)));
			if (items != null)
			{
				// status and comment are overwritten by each item that has them, so the last such
				// item wins; non-empty keys are collected once each.
				foreach (JToken entry in items)
				{
					JObject item = ERB.I(entry);
					object statusToken = item.SelectToken(NOB.I(11445));
					if (statusToken != null)
					{
						this.status = statusToken.ToString();
					}
					object commentToken = item.SelectToken(NOB.I(136));
					if (commentToken != null)
					{
						this.comment = commentToken.ToString();
					}
					object keyToken = item.SelectToken(NOB.I(11690));
					if (keyToken != null)
					{
						string key = keyToken.ToString();
						if (!string.IsNullOrEmpty(key))
						{
							if (!this.knownKeys.ContainsKey(key))
							{
								this.knownKeys.Add(key, null);
							}
						}
					}
				}
			}
			return true;
		}
		
		private bool Package(string folder, string workFolder)
		{
			string toolFolder = GMK.I;
			ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(toolFolder, NOB.I(11719)));
			startInfo.ErrorDialogParentHandle = System.IntPtr.Zero;
			startInfo.CreateNoWindow = true;
			startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			startInfo.Arguments = string.Format(NOB.I(11750), this.sourceFolder, workFolder);
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.RedirectStandardError = true;
			bool packaged = false;
			ProcessRunTask process = new ProcessRunTask(startInfo, null, OOB.I);
			base.UE(process);
			// Exit code 1 is the only case that can return true. Codes 0 and 2 set fixed error
			// texts, and any other code copies VF, RC and CB from the process task.
			switch (process.ExitCode)
			{
				case 0:
					base.CB = NOB.I(11775);
					packaged = false;
					break;
				case 1:
					// BVK.Z packs the work folder into the archive, then the key is read from a
					// matching file found in the folder.
					this.archivePath = LPB.I(workFolder, NOB.I(11846));
					BVK.Z(workFolder, this.archivePath);
					this.packageKey = this.FindKey(workFolder);
					if (string.IsNullOrEmpty(this.packageKey))
					{
						base.CB = NOB.I(11855);
						packaged = false;
					}
					else
					{
						packaged = true;
					}
					break;
				case 2:
					base.CB = NOB.I(11938);
					packaged = false;
					break;
				default:
					base.VF = ((KTK)process).VF;
					base.RC = ((KTK)process).RC;
					base.CB = ((KTK)process).CB;
					packaged = false;
					break;
			}
			return packaged;
		}
		
		private string FindKey(string folder)
		{
			// Directory.GetFiles does not promise an order, so with several matching files the one
			// passed to OOK.I is not fixed.
			string[] files = Directory.GetFiles(folder, NOB.I(12015));
			if (files != null)
			{
				if (StringArrayNativeLength.Of(files) > 0)
				{
					return OOK.I(files[0], true);
				}
			}
			return string.Empty;
		}
	}
}
