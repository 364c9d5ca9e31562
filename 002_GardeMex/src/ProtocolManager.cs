using MobileUI;

namespace GardeMex
{
    using System.Collections.Generic;
    using System.IO;
    using Pelmemex.BioMark.DataModel.Protocol.Templates;

    /// <summary>
    /// Protocol manager.
    /// </summary>
    public class ProtocolManager
    {
        /// <summary>
        /// Shared by every instance and replaced by each new ProtocolManager. LoadProtocol reads it
        /// to choose the ramp rate, so a manager must be constructed before any protocol is loaded.
        /// </summary>
        private static AppContext context;

        /// <summary>
        /// Protocols loaded from the protocols folder
        /// </summary>
        private List<Protocol> protocols = new List<Protocol>();

        /// <summary>
        /// Set to 3 whenever the protocol list or the files behind it change; callers read and
        /// reset it through WasUpdated.
        /// </summary>
        private ushort wasUpdated = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProtocolManager"/> class.
        /// </summary>
        /// <param name="context">The Context associated with this ProtocolManager </param>
        public ProtocolManager(AppContext context)
        {
            ProtocolManager.context = context;
        }

        /// <summary>
        /// Gets Protocols from disk
        /// </summary>
        public List<Protocol> Protocols
        {
            get
            {
                return this.protocols;
            }
        }

        /// <summary>
        /// Gets or sets the update flag.
        /// </summary>
        /// <value>
        /// If local files were updated.
        /// </value>
        public ushort WasUpdated
        {
            get
            {
                return this.wasUpdated;
            }

            set
            {
                this.wasUpdated = value;
            }
        }

        /// <summary>
        /// Rebuilds the list from every .pcls file in the protocols folder, creating the folder if
        /// it is missing, so an empty or new folder gives an empty list.
        /// </summary>
        public void Load()
        {
            protocols.Clear();
            if (!Directory.Exists(PathManager.ProtocolPath))
            {
                Directory.CreateDirectory(PathManager.ProtocolPath);
            }

            string[] files = Directory.GetFiles(PathManager.ProtocolPath, "*.pcls");

            // iterate files
            foreach (string f in files)
            {
                try
                {
                    Protocol protocol = LoadProtocol(f);
                    protocols.Add(protocol);
                }
                catch (System.Exception)
                {
                    // A file that fails to read or parse is skipped, so one bad file does not stop
                    // the rest from loading.
                    continue;
                }
            }

            // sort by name
            SortProtocolsByName();

            // flag updated
            wasUpdated = 3;
        }

        /// <summary>
        /// Load a specified protocol from disk
        /// </summary>
        /// <param name="path">Filehandle for the protocol</param>
        /// <returns>the new Protocol Information</returns>
        public Protocol LoadProtocol(string path)
        {
            // create new protocol
            Protocol protocol = new Protocol();

            // set filename
            protocol.Filename = path;
            // The display name comes from the file name, not from any name stored inside the file.
            protocol.Name = System.IO.Path.GetFileNameWithoutExtension(path);
            protocol.CreatedDateTime = System.IO.File.GetCreationTime(path);
            protocol.ModifiedDateTime = System.IO.File.GetLastWriteTime(path);

            // load user fields
            ProtocolModelTemplate pm = ProtocolModelTemplate.ReadFromFile(path);
            // Throwing here lets Load and the thumbdrive search skip the file instead of listing a
            // protocol with no content.
            if (pm == null)
            {
                throw new System.FormatException("Uanble to parse protocol model template format");
            }

            // populate holding temperature
            if (pm.HoldTemperature)
            {
                protocol.HoldingTemperature = (decimal)pm.HoldingTemperature;
            }
            else
            {
                protocol.HoldingTemperature = null;
            }

            // populate other protocol parts from the the protocol file
            protocol.TechSupportOnly = pm.TechSupportOnly;
            protocol.Description = pm.Description;
            if (pm.Tags != null)
            {
                protocol.Tags.AddRange(pm.Tags);
            }

            if (pm.SubTags != null)
            {
                protocol.SubTags.AddRange(pm.SubTags);
            }

            // Integer average over every slice of every segment, with repeats not counted and the
            // remainder truncated. Example: rates 10 and 15 give 25 / 2 = 12.
            int averageRampRate = 0;
            int rampedSliceCount = 0;
            foreach (ProtocolSegmentTemplate segment in pm.Segments)
            {
                ProtocolSegmentInfo psi = new ProtocolSegmentInfo();
                psi.Name = segment.Name;
                psi.Repeats = segment.Repeat;

                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    ProtocolSliceInfo psliceInfo = new ProtocolSliceInfo();
                    psliceInfo.Name = slice.Name;
                    psliceInfo.Duration = slice.Duration;
                    psliceInfo.Temperature = slice.Temperature;

                    ++rampedSliceCount;
                    averageRampRate += slice.RampRate;

                    psi.Slices.Add(psliceInfo);
                }

                protocol.Segments.Add(psi);
            }

            // get and save the RampRate
            if (rampedSliceCount > 0)
            {
                averageRampRate = averageRampRate / rampedSliceCount;
                protocol.RampRate = context.FindBestRampRate(averageRampRate);

                // write  ramp rate back into temp protocol model for use if machines run methods
                foreach (ProtocolSegmentTemplate segment in pm.Segments)
                {
                    foreach (ProtocolSliceTemplate slice in segment.Slices)
                    {
                        slice.RampRate = protocol.RampRate.StoredRampRate;
                    }
                }
            }

            return protocol;
        }

        /// <summary>
        /// Translate a QUAROTO protocol instance into the core protocol model
        /// </summary>
        /// <param name="p">The QUAROTO Protocol</param>
        /// <returns>the core protocol model</returns>
        public static ProtocolModelTemplate Translate(Protocol p)
        {
            // A null protocol yields an empty template rather than an exception.
            ProtocolInfo ptcl = p;
            if (ptcl == null)
            {
                return new ProtocolModelTemplate();
            }

            // create core protocol model
            var pm = new ProtocolModelTemplate();

            // convert root level metadata
            pm.Name = ptcl.Name;
            pm.Description = ptcl.Description;
            pm.TechSupportOnly = ptcl.TechSupportOnly;

            // save tags
            pm.HoldTemperature = p.HoldingTemperature.HasValue;

            pm.Tags.AddRange(p.Tags);
            pm.SubTags.AddRange(p.SubTags);
            if (pm.HoldTemperature)
            {
                pm.HoldingTemperature = (double)p.HoldingTemperature.Value;
            }
            else
            {
                // The value is ignored while HoldTemperature is false.
                pm.HoldingTemperature = 0;
            }

            // convert segments
            foreach (ProtocolSegmentInfo ps in ptcl.Segments)
            {
                ProtocolSegmentTemplate sgmt = new ProtocolSegmentTemplate();
                sgmt.Name = ps.Name;
                sgmt.Repeat = ps.Repeats;

                // convert nested slices
                foreach (ProtocolSliceInfo sliceInfo in ps.Slices)
                {
                    ProtocolSliceTemplate pslc = new ProtocolSliceTemplate();
                    pslc.Name = sliceInfo.Name;
                    pslc.Duration = sliceInfo.Duration;
                    pslc.Temperature = sliceInfo.Temperature;
                    // Every slice waits to reach its temperature and captures no image, whatever
                    // the source file held.
                    pslc.WaitToReachTemp = true;

                    pslc.ImageCaptureMode = Pelmemex.BioMark.DataModel.Protocol.eCaptureMode.NoImage;
                    pslc.CaptureImage = false;
                    // All slices get the protocol's single ramp rate; 10 is used when no rate has
                    // been chosen.
                    pslc.RampRate = ptcl.RampRate != null ? ptcl.RampRate.StoredRampRate : 10;

                    sgmt.Slices.Add(pslc);
                }

                pm.Segments.Add(sgmt);
            }

            return pm;
        }

        /// <summary>
        /// Sort the Protocol by name
        /// </summary>
        public void SortProtocolsByName()
        {
            // Culture-sensitive and case-sensitive comparison; every Name must be non-null or the
            // sort throws.
            protocols.Sort(delegate(Protocol a, Protocol b)
            {
                return a.Name.CompareTo(b.Name);
            });
        }

        /// <summary>
        /// Search for USB drives and protocols directory
        /// </summary>
        /// <returns>If a drive was found</returns>
        public bool SearchForThumbdrive()
        {
            // True only when the protocols folder exists on the stick, not merely the stick
            // itself.
            return Directory.Exists(PathManager.USBKeyProtocolPath);
        }

        /// <summary>
        /// Search for USB drives
        /// </summary>
        /// <returns>If a drive was found</returns>
        public bool SearchOnlyForThumbdrive()
        {
            return Directory.Exists(PathManager.USBKeyPath);
        }

        /// <summary>
        /// Search USB protocols directory for available protocols
        /// </summary>
        /// <returns>
        /// Collction of Protocols found on thumbkey
        /// </returns>
        public List<Protocol> SearchForProtocolsOnThumbdrive()
        {
            // Returns an empty list when the stick has no protocols folder, but null when listing
            // the folder throws, such as when the stick is pulled. Callers must handle both.
            try
            {
                List<Protocol> protocols = new List<Protocol>();
                if (!Directory.Exists(PathManager.USBKeyProtocolPath))
                {
                    return protocols;
                }

                string[] files = Directory.GetFiles(PathManager.USBKeyProtocolPath, "*.pcls");

                // iterate files
                foreach (string f in files)
                {
                    try
                    {
                        Protocol protocol = LoadProtocol(f);
                        protocols.Add(protocol);
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }
                }

                return protocols;
            }
            catch
            {
                return null; // no thumbkey
            }
        }

        /// <summary>
        /// Checks if the selected protocol exists
        /// </summary>
        /// <param name="ProtocolFileName">name of the file to to check </param>
        /// <returns>if the protocol is there</returns>
        public bool ProtocolExist(string ProtocolFileName)
        {
            // Case-insensitive, unlike WillOverwrite and FindProtocolByName.
            Protocol protocol = protocols.Find(delegate(Protocol s) { return string.Compare(s.Name, ProtocolFileName, true) == 0; });
            if (protocol == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add a protocol to the list, after copying it to the protocols' folder
        /// </summary>
        /// <param name="fromPath">Path to the protocol file</param>
        private void AddProtocol(string fromPath)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(fromPath);
            // Looked up before copying so an existing entry, matched ignoring case, is replaced
            // rather than duplicated.
            Protocol previous = protocols.Find(delegate(Protocol s) { return string.Compare(s.Name, name, true) == 0; });

            string ext = System.IO.Path.GetExtension(fromPath);
            string toPath = System.IO.Path.Combine(PathManager.ProtocolPath, name + ext);

            // reset ReadOnly attribute if need be
            if (System.IO.File.Exists(toPath))
            {
                // File.Copy with overwrite fails on a read-only target, so the attribute is
                // cleared first.
                OpenNETCF.IO.FileHelper.SetAttributes(toPath, FileAttributes.Normal);
            }

            // copy the protocol
            File.Copy(fromPath, toPath, true);

            // load the new protocol
            Protocol p = LoadProtocol(toPath);

            // if it existed before, replace it, otherwise, just add it
            if (previous != null)
            {
                // Replacing in place keeps a single entry per name; the sort afterwards handles a
                // name whose case changed.
                protocols[protocols.IndexOf(previous)] = p;
            }
            else
            {
                protocols.Add(p);
            }

            this.SortProtocolsByName();
            this.wasUpdated = 3;
        }

        /// <summary>
        /// Checks whether the specified name already exists in the Protocol list
        /// </summary>
        /// <param name="protocol">Protocol to check</param>
        /// <returns>true is file exists, false if it doesnt</returns>
        public bool WillOverwrite(Protocol protocol)
        {
            // Trimmed, case-sensitive comparison; names differing only in case or in surrounding
            // spaces are treated differently from ProtocolExist.
            return protocols.Exists(delegate(Protocol s) { return s.Name.Trim() == protocol.Name.Trim(); });
        }

        /// <summary>
        /// Deletes a Protocol from the protocol list as well as disk
        /// </summary>
        /// <param name="protocol">Protocol to delete</param>
        public void DeleteProtocol(Protocol protocol)
        {
            // Only protocols held in the list are deleted; anything else is ignored.
            if (protocols.Contains(protocol))
            {
                protocols.Remove(protocol);
                // Clears read-only so File.Delete does not fail. The entry is already out of the
                // list when the delete runs, so a failed delete leaves the file on disk but not in
                // the list.
                OpenNETCF.IO.FileHelper.SetAttributes(protocol.Filename, FileAttributes.Normal);
                File.Delete(protocol.Filename);
                this.wasUpdated = 3;
            }
        }

        /// <summary>
        /// Renames a protocol
        /// </summary>
        /// <param name="protocol">Protocol to rename</param>
        /// <param name="newName">New Name to Save as</param>
        public void RenameProtocol(Protocol protocol, string newName)
        {
            // Name changes before the move; if File.Move throws, such as when the target exists,
            // Name holds the new value while Filename still holds the old path.
            protocol.Name = newName;
            string ext = System.IO.Path.GetExtension(protocol.Filename);
            string newFilename = System.IO.Path.Combine(PathManager.ProtocolPath, newName + ext);
            File.Move(protocol.Filename, newFilename);
            protocol.Filename = newFilename;
            this.wasUpdated = 3;
        }

        /// <summary>
        /// Duplicates a Protocol, saves it and adds it to the list
        /// </summary>
        /// <param name="protocol">Protocol to duplicate</param>
        /// <param name="newName">New Name to save the duplicate as</param>
        /// <returns>The new duplicated Protocol</returns>
        public Protocol DuplicateProtocol(Protocol protocol, string newName)
        {
            Protocol dupProtocol = protocol.Clone();
            dupProtocol.Name = newName;
            dupProtocol.Filename = Path.Combine(PathManager.ProtocolPath, newName + ".pcls");
            SaveProtocol(dupProtocol);
            protocols.Add(dupProtocol);
            this.SortProtocolsByName();
            this.wasUpdated = 3;
            return dupProtocol;
        }

        /// <summary>
        /// Saves a Protocol to disk under its name. Overwrites an existing file of the same name
        /// </summary>
        /// <param name="protocol">The Protocol to Save</param>
        public void SaveProtocol(Protocol protocol)
        {
            ProtocolModelTemplate pm = ProtocolManager.Translate(protocol);
            // The path is built from Name, not from Filename, so the file lands in the protocols
            // folder under the current name.
            pm.SaveToFile(Path.Combine(PathManager.ProtocolPath, protocol.Name + ".pcls"));
        }

        /// <summary>
        /// Saves a Protocol to disk under the new name, removing the file of the old name if it changed
        /// </summary>
        /// <param name="protocol">The Protocol to Save</param>
        /// <param name="oldName">The name of how it used to be referenced (For renaming existing if name changes) </param>
        /// <param name="newName">The name of how it should be referenced now</param>
        public void SaveProtocol(Protocol protocol, string oldName, string newName)
        {
            // The new file is written before the old one is removed, so a failed write leaves the
            // old file in place.
            protocol.Name = newName;
            protocol.Filename = Path.Combine(PathManager.ProtocolPath, newName + ".pcls");
            ProtocolModelTemplate pm = ProtocolManager.Translate(protocol);
            pm.SaveToFile(protocol.Filename);

            // handle rename if need be
            if (newName != oldName)
            {
                string oldFile = Path.Combine(PathManager.ProtocolPath, oldName + ".pcls");

                if (System.IO.File.Exists(oldFile))
                {
                    // reset ReadOnly attribute if need be
                    OpenNETCF.IO.FileHelper.SetAttributes(oldFile, FileAttributes.Normal);

                    // delete it
                    File.Delete(oldFile);
                }
            }

            // the saved protocol takes the place of the list's entries of either name
            protocols.RemoveAll(delegate(Protocol s) { return string.Compare(s.Name, oldName, true) == 0 || string.Compare(s.Name, newName, true) == 0; });
            protocols.Add(protocol);
            this.SortProtocolsByName();
            this.wasUpdated = 3;
        }

        /// <summary>
        /// Finds a protocol by name within the protocols collection
        /// </summary>
        /// <param name="name">Protocol Name</param>
        /// <returns>Specified protocol if it is found, or null</returns>
        public Protocol FindProtocolByName(string name)
        {
            Protocol p = protocols.Find(delegate(Protocol s) { return s.Name == name; });

            if (p != null)
            {
                return protocols[protocols.IndexOf(p)];
            }

            return null;
        }

        /// <summary>
        /// Copy TestProtocol from thumbkey into the protocols folder
        /// </summary>
        /// <param name="usbPath">Thumbdrive path to file</param>
        public void CopyProtocolFromThumbdrive(string usbPath)
        {
            this.AddProtocol(usbPath);
        }

        /// <summary>
        /// Copy TestProtocol to thumbkey, Preserve filename and extension
        /// </summary>
        /// <param name="protocol">TestProtocol to copy to USB Drive</param>
        public void CopyProtocolOnThumbdrive(Protocol protocol)
        {
            // Without a stick the call returns without copying and without reporting anything.
            if (!this.SearchOnlyForThumbdrive())
            {
                return;
            }

            if (!System.IO.Directory.Exists(PathManager.USBKeyProtocolPath))
            {
                System.IO.Directory.CreateDirectory(PathManager.USBKeyProtocolPath);
            }

            string ext = System.IO.Path.GetExtension(protocol.Filename);
            // The copy on the stick is named after Name rather than the local file name, and an
            // existing file there is overwritten.
            File.Copy(protocol.Filename, System.IO.Path.Combine(PathManager.USBKeyProtocolPath, protocol.Name + ext), true);
        }

        /// <summary>
        /// Checks whether the specified protocol exists on usb key
        /// </summary>
        /// <param name="protocol">Protocol to check for on usb key</param>
        /// <returns>If protocol exits on key</returns>
        public bool WillOverwriteOnThumbdrive(Protocol protocol)
        {
            // No protocols folder on the stick means nothing there can be overwritten.
            if (!System.IO.Directory.Exists(PathManager.USBKeyProtocolPath))
            {
                return false;
            }

            string ext = System.IO.Path.GetExtension(protocol.Filename);
            string fullPath = System.IO.Path.Combine(PathManager.USBKeyProtocolPath, protocol.Name + ext);
            return System.IO.File.Exists(fullPath);
        }
    }
}
