/*
 * Reads a node's port configuration from a flat list of NodeSetting name/value entries into
 * PortSetting objects, and turns those objects back into NodeSetting updates. LoadSettings picks a
 * path by PortType. The PORT_MODBUS, PORT_MBMSTER and indexed EGD paths build child PortSetting
 * objects in ListSettings, putting port names that share a leading name under an extra group
 * parent. The ServLink, LL, OPC-UA and unindexed EGD paths fill the instance's own properties. The
 * index suffix found while loading is kept in UsesLeadingZeros and PortSetCtlInst, so
 * GetNodeUpdates writes back to the same setting names. GetNodeUpdates covers one instance and not
 * its children, and it relies on LoadSettings for the node id and section that each update
 * carries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using nVe.Utils;
using VWF;

namespace nVe.DataServices
{
    /// <summary>
    /// An instance is either a top-level port set for one PortType or a child created while loading
    /// it. Children take the parent's PortSetId, PortType and NumIpsSupported. A group child holds
    /// its own children, so the tree is at most two levels below the top.
    /// </summary>
    public class PortSetting
    {
        /// <summary>
        /// LoadSettings replaces this list with a new one, so a caller that kept the earlier
        /// ListSettings reference goes on seeing the old children.
        /// </summary>
        private List<PortSetting> _listSettings = new List<PortSetting>();

        /// <summary>
        /// Collects the names of missing settings through SetMissingSettingErrString. Once it is
        /// non-empty, the ServLink, LL, OPC-UA and unindexed EGD loaders throw after their reads.
        /// </summary>
        private string _settingError = string.Empty;

        /// <summary>
        /// Only stores the arguments; nothing is read from the node here. AddMasterSlaveSettings
        /// passes the display name as name and the raw port-name value as portSetCfgName.
        /// </summary>
        public PortSetting(string id, string name, string portSetCfgName, int index, EnPortType portType, int numIpsSupported)
        {
            PortSetId = id;
            PortSetName = name;
            PortSetCfgName = portSetCfgName;
            PortSetIndex = index;
            PortType = portType;
            NumIpsSupported = numIpsSupported;
            SLUseIP = new Collection<string>();
            // Eight "0" slots let AddSLportSettings and GetNodeUpdatesSL index SLUseIP from 0 to 7
            // even when nothing has been loaded yet.
            for (int i = 0; i < 8; i++)
            {
                SLUseIP.Add("0");
            }
        }
                
        /// <summary>
        /// Copied from the setting that locates the port, and stamped on every NodeSetting that
        /// GetNodeUpdates returns.
        /// </summary>
        public uint PortSetNodeID { get; set; }

        /// <summary>
        /// Empty unless a ServLink or LL loader found the "_0" form of its names. When it is set,
        /// GetNodeUpdatesSL and GetNodeUpdatesLL append "_" plus PortSetIndex to each name.
        /// </summary>
        public string PortSetCtlInst { get; set; } = string.Empty;

        public string PortSetName { get; }

        public string PortSetCfgName { get; }

        public string PortSetId { get; }


        /// <summary>
        /// AddEGDPortSetting sets this flag or IsEgdProducer on both the child and the loading
        /// instance. GetNodeUpdatesEgd checks the consumer flag first.
        /// </summary>
        public bool IsEgdConsumer { get; set; }

        public bool IsEgdProducer { get; set; }

        public string Port { get; set; } = "";

        public string StopBits { get; set; } = "";

        public string Parity { get; set; } = "";

        public string Medium { get; set; } = "";

        public string Mode { get; set; } = "";

        public string Baud { get; set; } = "";

        public string DataBits { get; set; } = "";

        public string SlaveAdd { get; set; } = "";

        public string UDPPort { get; set; } = "";

        public string ScanRate { get; set; } = "";

        public string IPAddress { get; set; } = "";

        /// <summary>
        /// Held as text, and any value other than "0" counts as enabled. Loaders copy node values
        /// in as they are, or force "1" for LL and EGD.
        /// </summary>
        public string Enabled { get; private set; } = "0";

        public string PortLL { get; set; } = "";

        public int PortSetIndex { get; }

        public string UseDefaultCodes { get; set; } = "0";

        /// <summary>
        /// Read only from "hasnondefaultcodes" by AddPortSettings and written back unchanged.
        /// Nothing shown here changes it.
        /// </summary>
        public string HasNonDefaultCode { get; private set; } = "0";

        /// <summary>
        /// Set by the loaders from the setting that locates the port. ServLink, LL, OPC-UA and EGD
        /// loads use its null value to mean that the setting is absent.
        /// </summary>
        public string PortSetSectionName { get; private set; }

        public uint PortSetSectionNumber { get; private set; }

        public EnPortType PortType { get; }

        /// <summary>
        /// Always eight entries. Missing "sluseipN" settings load as "0" rather than null.
        /// </summary>
        public Collection<string> SLUseIP { get; }

        public int NumIpsSupported { get; set; }

        public string WhichIpNum { get; set; }

        /// <summary>
        /// True when AddPortSettings had to use the four-digit suffix, and always true on EGD
        /// children. It stays false on an instance that AddPortSettings never filled, so
        /// GetNodeUpdatesMS then writes the unpadded index.
        /// </summary>
        private bool UsesLeadingZeros { get; set; }

        public string PortName { get; private set; }

        public IList<PortSetting> ListSettings
        {
            get
            {
                return _listSettings;
            }
        }

        /// <summary>
        /// This builds this port's settings, or its child ports, from the node's name/value list.
        /// Problems in the Modbus and indexed EGD paths are returned, not thrown. The ServLink,
        /// ladder-logic, OPC-UA and unindexed EGD paths throw NveException instead. Other port
        /// types only empty the child list and return null.
        /// </summary>
        public NveException LoadSettings(int startAtIndex, NodeSetting[] sets)
        {
            NveException exc = null;
            // Clears children from any earlier load, so a second call rebuilds ListSettings
            // instead of appending to it.
            _listSettings = new List<PortSetting>();

            // Copied into a List so the helpers can use Find, Exists and Where on one collection.
            List<NodeSetting> lsNodeSets = new List<NodeSetting>(sets);
            if (PortType == EnPortType.PORT_MBMSTER || PortType == EnPortType.PORT_MODBUS)
            {
                // Keeps the "portname" entries, ignoring case, whose first digit group lies in the
                // inclusive range startAtIndex to startAtIndex+999. For example, a start of 1000
                // keeps portname1000 to portname1999. Sorting by value puts entries with the same
                // leading name next to each other, and the next-entry check in
                // AddMasterSlaveSettings depends on that.
                List<NodeSetting> lstPortNames = lsNodeSets
                .Where(p => p.SettingName.StartsWith("portname", StringComparison.InvariantCultureIgnoreCase)
                 && IsNameInRange(s: p.SettingName, start:startAtIndex, end: startAtIndex + 999))
                .OrderBy(x => x.Value).Select(g => g).ToList();

                // need to check for invalid port names that already have ports and/or codes
                // added to them and still in the list of portnames 
                List<NodeSetting> invalidPortNames = lstPortNames
                    .Where(p => IsControlAddedToPortName(p.SettingName)).ToList();

                // A name such as "portname0001_2" fails the whole load: no children are built and
                // ListSettings stays empty.
                if (invalidPortNames.Count > 0)
                {
                    string invalidNames = string.Empty;
                    foreach (NodeSetting setting in invalidPortNames)
                    {
                        invalidNames += setting.SettingName + "\r\n";
                    }

                    // Each rejected setting name is listed on its own line after the header.
                    return new NveException("Invalid port settings: \r\n" + invalidNames);
                }
                else
                {
                    // Any parse or lookup error from here is returned, not thrown, and children
                    // added before the error remain in ListSettings.
                    exc = AddMasterSlaveSettings(lsNodeSets, lstPortNames);
                }
            }
            else if (PortType == EnPortType.PORT_SERVLNK)
            {
                // Index 0 is fixed; AddSLportSettings decides between the "_0" form and the plain
                // form by itself.
                AddSLportSettings(lsNodeSets, 0);
            }
            else if (PortType == EnPortType.PORT_LL)
            {
                AddLLPortSettings(lsNodeSets, 0);
            }
            else if (PortType == EnPortType.PORT_EGD)
            {
                // EGD is a little different from Moudbus 
                // because only the port name is added to the controller
                List<NodeSetting> lstPortNames = lsNodeSets
               .Where(p => p.SettingName.StartsWith("egdconsname", StringComparison.InvariantCultureIgnoreCase) 
                        || p.SettingName.StartsWith("egdprodname", StringComparison.InvariantCultureIgnoreCase))
               .OrderBy(x => x.Value).Select(g => g).ToList();

                exc = AddEgdPortSettings(lsNodeSets, lstPortNames);
                
            }
            // new OPC-UA section
            else if (PortType == EnPortType.PORT_OPCUA)
            {
                AddOpcUaPortSettings(lsNodeSets);
            }

            // Null means success, and it is also returned for a PortType that matches none of the
            // branches.
            return exc;
        }

        /// <summary>
        /// Walks the value-sorted port names and adds to ListSettings either a single child or a
        /// group parent filled by AddChildrenToPortSetting. The loop stops at the first error and
        /// returns it.
        /// </summary>
        private NveException AddMasterSlaveSettings(List<NodeSetting> allSets, List<NodeSetting> portNames)
        {
            NveException exc = null;
            bool isMasterSlaveType = false;
            int count = portNames.Count;
            for (int i = 0; i < count; i++)
            {
                NodeSetting nodeSet = portNames[i];
                // Empty values are skipped, but they still count as list positions for the
                // next-entry check below.
                if (String.IsNullOrEmpty(nodeSet.Value))
                {
                    continue;
                }
                // Takes the first digit group of the setting name: "portname0012" gives 12.
                int psidx = GetSettingIndex(nodeSet.SettingName);
                string portNameVal = nodeSet.Value;
                string portNameView = nodeSet.Value;

                // process port name values
                List<string> portParts = PortNameValParser(portNameVal);

                if (portParts.Count == 2)
                {
                    // hack for modbus
                    // need to remove the port numbers from the name
                    // slave devices will be numberd from .dam
                    if (PortType == EnPortType.PORT_MODBUS)
                    {
                        // For PORT_MODBUS a "(Port n)" suffix is dropped from the name that is
                        // shown: "Net1 (Port 3)" becomes "Net1". portNameView keeps the full value
                        // and becomes PortSetCfgName.
                        if (Regex.IsMatch(portParts[1], @"\(Port\s+\d+\)", RegexOptions.IgnoreCase))
                        {
                            portNameVal = portParts[0].Trim();
                        }
                    }

                    //check for master/slave setup
                    if (i + 1 < count)
                    {
                        string nextPN = portNames[i + 1].Value;
                        List<string> nextPNParts = PortNameValParser(nextPN);
                        // The next entry must also split into two parts. Otherwise the whole load
                        // stops, even if the current entry would have stood alone.
                        if (nextPNParts.Count != 2)
                        {
                            exc = new NveException("Adding Modbus Settings: " + nextPN + " could not be parsed. Expecting 2 items.");
                            break;
                        }
                        else
                        {
                            if (PortType == EnPortType.PORT_MODBUS)
                            {
                                // PORT_MODBUS groups by leading name, so "Net1 (Port 1)" followed
                                // by "Net1 (Port 2)" starts a group.
                                if (portParts[0] == nextPNParts[0])
                                {
                                    isMasterSlaveType = true;
                                }
                            }
                            else
                            {
                                // PORT_MBMSTER groups only when the next full value equals this
                                // one, for example two entries both reading "Dev (A)".
                                if (nextPN == portNameVal)
                                {
                                    isMasterSlaveType = true;
                                }
                            }
                        }
                    }

                    if (!isMasterSlaveType)
                    {
                        // master only
                        PortSetting masterOnlyPortSetting = new PortSetting(PortSetId, portNameVal, portNameView, psidx, PortType, NumIpsSupported);
                        exc = AddPortSettings(ref masterOnlyPortSetting, allSets, psidx);
                        if (exc != null) break;
                        ListSettings.Add(masterOnlyPortSetting);
                    }
                    else
                    {
                        // The group parent keeps the current entry's index. Only PORT_MBMSTER also
                        // reads that index's fields into the parent; a PORT_MODBUS parent keeps
                        // the default field values.
                        PortSetting masterPortSetting = new PortSetting(PortSetId, portNameVal, portNameView, psidx, PortType, NumIpsSupported);
                        // master setting 
                        if (PortType == EnPortType.PORT_MBMSTER)
                        {
                            exc = AddPortSettings(ref masterPortSetting, allSets, psidx);
                            if (exc != null) break;
                        }
                        //slave settings
                        int numDevs = -1;
                        if (PortType == EnPortType.PORT_MBMSTER)
                        {
                            // Matching covers the whole port-name list, including the current
                            // entry, so the current entry also becomes child #1 of its own group.
                            exc = AddChildrenToPortSetting(ref masterPortSetting, out numDevs, allSets, portNames, portNameVal);
                        }
                        else
                        {
                            // modbus
                            exc = AddChildrenToPortSetting(ref masterPortSetting, out numDevs, allSets, portNames, portParts[0]);
                        }
                               
                        if (exc != null) break;

                        ListSettings.Add(masterPortSetting);
                        // Skips the entries that were consumed as children. With "Net1 (Port
                        // 1..3)" at i = 0, numDevs is 3, i becomes 2, and the loop's increment
                        // moves on to 3. This assumes the matched entries are the adjacent ones
                        // that follow.
                        if (numDevs > 0)
                        {
                            // main loop will add 1
                            i += numDevs - 1;  

                        }
                    }

                    // The flag is declared outside the loop, so it is reset here for the next
                    // entry.
                    isMasterSlaveType = false;
                }
                else
                {
                    exc = new NveException("Adding Modbus Settings: " + portNameVal + " could not be parsed");
                    break;
                }                
            }

            return exc;
        }

        /// <summary>
        /// Adds a child to ps for each port name that belongs to portNameValue. numAdded counts
        /// only the children added successfully. On an error, the children added before it stay in
        /// ps.ListSettings.
        /// </summary>
        private NveException AddChildrenToPortSetting(ref PortSetting ps, out int numAdded, List<NodeSetting> allSets, List<NodeSetting> portNames, string portNameValue)
        {
           
            NveException exc = null;
            numAdded = 0;

            // Children come from the port names of the range filtered in LoadSettings. They are
            // ordered by setting index rather than by value, and that order sets the "#n"
            // numbering.
            var childSets = portNames
                            .Where(s => IsNameMatching(portNameValue, s.Value)).OrderBy(x => GetSettingIndex(x.SettingName));

            foreach (var setting in childSets)
            {     
                int childIndex = GetSettingIndex(setting.SettingName);
                int childNum = numAdded + 1;
                string childNameValue = setting.Value;

                // Captures the bracketed part, from the first "(" to the last ")", of the child's
                // value.
                Regex r = new Regex(@"(?<portNum>\(.+\))");

                string portNameView = r.Match(childNameValue).Groups["portNum"].Value;

                // reset for modbus
                if (PortType == EnPortType.PORT_MODBUS)
                {
                    // Children are named by position in setting-index order, "Port #1", "Port #2"
                    // and so on, not by their bracket text.
                    portNameView = "Port #" + childNum.ToString();
                }
                else if (PortType == EnPortType.PORT_MBMSTER)
                {
                    portNameView = "Device #" + childNum.ToString();
                }

                // The child keeps the full port-name value as PortSetCfgName, and its own setting
                // index for all later lookups.
                PortSetting p = new PortSetting(PortSetId, portNameView, childNameValue, childIndex, PortType, NumIpsSupported);

                exc = AddPortSettings(ref p, allSets, childIndex);
                if (exc != null) break;
                numAdded += 1;
                ps.ListSettings.Add(p);
            }

            return exc;
            
        }

        /// <summary>
        /// Fills an EGD child with only its location and which-IP value. Unlike AddPortSettings, it
        /// reads no serial or network fields.
        /// </summary>
        private NveException AddEGDPortSetting(ref PortSetting ps, List<NodeSetting> allSets, int portsetindex, bool isConsumer)
        {
            string portName;
            string whichipnum;

            NveException exc = null;
            string sindex = string.Format("{0}", portsetindex);

            // need the leading zeros to add the egd ports to the node
            sindex = string.Format("{0:D3}", portsetindex);

            try
            {
                if (isConsumer)
                {
                    portName = "egdconsname";
                }
                else
                {
                    portName = "egdprodname";
                }

                // If the name is missing, Find returns null and reading its member throws. The
                // catch below turns that into a returned NveException that names the index.
                ps.PortSetSectionName = allSets.Find(x => x.SettingName == portName +  sindex).SectionName;
                ps.PortSetSectionNumber = allSets.Find(x => x.SettingName == portName + sindex).SectionNumber;
                ps.PortSetNodeID = allSets.Find(x => x.SettingName == portName + sindex).NodeID;

                

                if (isConsumer)
                {
                    whichipnum = "egdconswhichipnum";
                    // Sets the flag on the loading instance as well as on the child, so a
                    // top-level EGD port set ends up marked by the kind of its children.
                    IsEgdConsumer = true;
                    ps.IsEgdConsumer = true;
                }
                else
                {
                    whichipnum = "egdprodwhichipnum";
                    IsEgdProducer = true;
                    ps.IsEgdProducer = true;
                }

                ps.WhichIpNum = allSets.Find(x => x.SettingName == whichipnum + sindex).Value;

                ps.UsesLeadingZeros = true;
            }

            catch (Exception er)
            {
                exc = new NveException("Error adding setting at index " + sindex + " - " + er.Message);
            }

            return exc;
        }

        /// <summary>
        /// Reads the fifteen per-port fields for one index into ps. The first missing name ends the
        /// read; fields already assigned stay on ps, and the error is returned.
        /// </summary>
        private NveException AddPortSettings(ref PortSetting ps, List<NodeSetting> allSets, int portsetindex)
        {
            NveException exc = null;
            string sindex = string.Format("{0}", portsetindex);

            // checking for leading zeros for portset index
            if (allSets.Exists(x => x.SettingName == "portname" + sindex))
            {
                UsesLeadingZeros = false;
            }
            else
            {
                // need the leading zeros
                sindex = string.Format("{0:D4}", portsetindex);
                UsesLeadingZeros = true;
            }

            try
            {
                ps.PortSetSectionName = allSets.Find(x => x.SettingName == "portname" + sindex).SectionName;
                ps.PortSetSectionNumber = allSets.Find(x => x.SettingName == "portname" + sindex).SectionNumber;
                ps.PortSetNodeID = allSets.Find(x => x.SettingName == "portname" + sindex).NodeID;
                
                ps.Port = allSets.Find(x => x.SettingName == "port" + sindex).Value;
                ps.StopBits = allSets.Find(x => x.SettingName == "stopbits" + sindex).Value;
                ps.Parity = allSets.Find(x => x.SettingName == "parity" + sindex).Value;
                ps.Medium = allSets.Find(x => x.SettingName == "medium" + sindex).Value;
                ps.Mode = allSets.Find(x => x.SettingName == "mode" + sindex).Value;
                ps.Baud = allSets.Find(x => x.SettingName == "baud" + sindex).Value;
                ps.DataBits = allSets.Find(x => x.SettingName == "databits" + sindex).Value;
                ps.SlaveAdd = allSets.Find(x => x.SettingName == "slaveadd" + sindex).Value;
                ps.UDPPort = allSets.Find(x => x.SettingName == "udpport" + sindex).Value;
                ps.ScanRate = allSets.Find(x => x.SettingName == "scanrate" + sindex).Value;
                ps.IPAddress = allSets.Find(x => x.SettingName == "ipaddress" + sindex).Value;
                ps.Enabled = allSets.Find(x => x.SettingName == "enabled" + sindex).Value;
                ps.UseDefaultCodes = allSets.Find(x => x.SettingName == "dflt_code" + sindex).Value;
                ps.HasNonDefaultCode = allSets.Find(x => x.SettingName == "hasnondefaultcodes" + sindex).Value;
                ps.WhichIpNum = allSets.Find(x => x.SettingName == "whichipnum" + sindex).Value;
                
                 // Lets GetNodeUpdatesMS on this child rebuild the same names it was read from.
                 ps.UsesLeadingZeros = UsesLeadingZeros;
            }

            catch (Exception er)
            {
                exc = new NveException("Error adding setting at index " + sindex + " - " + er.Message);
            }

            return exc;
        }

        /// <summary>
        /// Unlike AddChildrenToPortSetting, children are gathered from every EGD consumer and
        /// producer name in allSets. They are ordered by setting index and named "Port #n".
        /// </summary>
        private NveException AddChildrenToEGDPortSetting(ref PortSetting ps, out int numAdded, List<NodeSetting> allSets, string portNameValue)
        {

            NveException exc = null;
            numAdded = 0;

            var childSets = allSets
                            .Where(p => p.SettingName.StartsWith("egdconsname", StringComparison.InvariantCultureIgnoreCase)
                                        || p.SettingName.StartsWith("egdprodname", StringComparison.InvariantCultureIgnoreCase))
                            .Where(s => IsNameMatching(portNameValue, s.Value)).OrderBy(x => GetSettingIndex(x.SettingName));

            foreach (var setting in childSets)
            {
                int childIndex = GetSettingIndex(setting.SettingName);
                int childNum = numAdded + 1;
                string childNameValue = setting.Value;

                string portNameView = "Port #" + childNum.ToString();

                PortSetting p = new PortSetting(PortSetId, portNameView, childNameValue, childIndex, PortType, NumIpsSupported);
                // The child's kind comes from its own setting name, so one group can mix consumer
                // and producer children.
                bool isConsumer = setting.SettingName.StartsWith("egdcons", StringComparison.CurrentCultureIgnoreCase);

                exc = AddEGDPortSetting(ref p, allSets, childIndex, isConsumer);
                if (exc != null) break;
                numAdded += 1;
                ps.ListSettings.Add(p);
            }

            return exc;

        }

        /// <summary>
        /// Uses the same PortType branches as LoadSettings. Any other type yields an empty
        /// collection. Children are not included.
        /// </summary>
        public Collection<NodeSetting> GetNodeUpdates()
        {
            Collection<NodeSetting> lsUpdates = new Collection<NodeSetting>();
            if (PortType == EnPortType.PORT_SERVLNK)
            {
                lsUpdates = GetNodeUpdatesSL();
            }
            else if (PortType == EnPortType.PORT_MBMSTER || PortType == EnPortType.PORT_MODBUS)
            {
                lsUpdates = GetNodeUpdatesMS();
            }
            else if (PortType == EnPortType.PORT_LL)
            {
                lsUpdates = GetNodeUpdatesLL();
            }
            else if (PortType == EnPortType.PORT_EGD)
            {
                lsUpdates = GetNodeUpdatesEgd();
            }
            else if (PortType == EnPortType.PORT_OPCUA)
            {
                lsUpdates = GetNodeUpdatesOpcUa();
            }
            return lsUpdates;
        }

        /// <summary>
        /// Writes the same fifteen names, in the same order, that AddPortSettings reads, so a
        /// loaded child writes back to its own entries.
        /// </summary>
        private Collection<NodeSetting> GetNodeUpdatesMS()
        {
            Collection<NodeSetting> lsUpdates = new Collection<NodeSetting>();
            string portIdx = string.Format("{0}", PortSetIndex);
            if (UsesLeadingZeros)
            {
                // For example, PortSetIndex 5 gives "port0005" with leading zeros and "port5"
                // without them.
                portIdx = PortSetIndex.ToString("D4", CultureInfo.InvariantCulture);
            }

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "port" + portIdx)
            {
                Value = Port,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "stopbits" + portIdx)
            {
                Value = StopBits,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "parity" + portIdx)
            {
                Value = Parity,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "medium" + portIdx)
            {
                Value = Medium,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "mode" + portIdx)
            {
                Value = Mode,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "baud" + portIdx)
            {
                Value = Baud,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "databits" + portIdx)
            {
                Value = DataBits,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "slaveadd" + portIdx)
            {
                Value = SlaveAdd,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "udpport" + portIdx)
            {
                Value = UDPPort,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "scanrate" + portIdx)
            {
                Value = ScanRate,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "ipaddress" + portIdx)
            {
                Value = IPAddress,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "enabled" + portIdx)
            {
                Value = Enabled,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "dflt_code" + portIdx)
            {
                Value = UseDefaultCodes,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "hasnondefaultcodes" + portIdx)
            {
                Value = HasNonDefaultCode,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "whichipnum" + portIdx)
            {
                Value = WhichIpNum,
                SectionName = PortSetSectionName
            });

            return lsUpdates;
        }

        private Collection<NodeSetting> GetNodeUpdatesSL()
        {
            Collection<NodeSetting> lsUpdates = new Collection<NodeSetting>();

            string instCtl = "";
            if (PortSetCtlInst.Length > 0)
            {
                // The suffix uses PortSetIndex, while the loader probes index 0. For an indexed
                // top-level instance, "slport" becomes "slport_" followed by that instance's
                // index.
                instCtl = "_" + PortSetIndex.ToString();
            }
            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "slport" + instCtl)
            {
                Value = Port,
                SectionName = PortSetSectionName
            });
            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "slmedium" + instCtl)
            {
                Value = Medium,
                SectionName = PortSetSectionName
            });
            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "slbaud" + instCtl)
            {
                Value = Baud,
                SectionName = PortSetSectionName
            });
            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "slenabled" + instCtl)
            {
                Value = Enabled,
                SectionName = PortSetSectionName
            });
            // Writes "sluseip1" to "sluseip8", each with the same suffix, for example
            // "sluseip3_0".
            for (int i = 0; i < 8; i++)
            {
                lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "sluseip" + (i + 1).ToString() + instCtl)
                {
                    Value = SLUseIP[i],
                    SectionName = PortSetSectionName
                });
            }

            return lsUpdates;
        }

        /// <summary>
        /// Writes only the port and which-IP values. Enabled is not written for LL, because the
        /// loader sets it to "1" in memory.
        /// </summary>
        private Collection<NodeSetting> GetNodeUpdatesLL()
        {
            Collection<NodeSetting> lsUpdates = new Collection<NodeSetting>();
            string instCtl = "";
            if (PortSetCtlInst.Length > 0)
            {
                instCtl = "_" + PortSetIndex.ToString();
            }          

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "llport" + instCtl)
            {
                Value = PortLL,
                SectionName = PortSetSectionName
            });

            lsUpdates.Add(new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "llwhichipnum" + instCtl)
            {
                Value = WhichIpNum,
                SectionName = PortSetSectionName
            });

            return lsUpdates;
        }

        public bool EnabledFlag
        {
            get
            {
                // Any text other than exactly "0", even an empty string, reads as enabled.
                return Enabled != "0";
            }
        }

        public bool UseDefaultCodesFlag
        {
            get
            {
                return UseDefaultCodes != "0";
            }
        }

        public bool HasNonDefaultCodeFlag
        {
            get
            {
                return HasNonDefaultCode != "0";
            }
        }
        public void SetEnabledFlag(bool bEn)
        {
            // Returning early keeps any existing enabled text that is not "0". Only a real change
            // writes "1" or "0".
            if (bEn == EnabledFlag) return;

            Enabled = bEn ? "1" : "0";
        }

        public void SetUseDefaultCodesFlag(bool bUseFaultCodes)
        {
            if (bUseFaultCodes == UseDefaultCodesFlag) return;

            UseDefaultCodes = bUseFaultCodes ? "1" : "0";
        }

        /// <summary>
        /// Depth-first: returns true as soon as this instance or any descendant is enabled, and
        /// false when none is. A PORT_MODBUS group parent keeps the default "0", so its result
        /// comes from its children.
        /// </summary>
        public bool IsChildEnabled()
        {
            bool bEn;
            bEn = EnabledFlag;
            if (bEn) return bEn;

            foreach (PortSetting ps in ListSettings)
            {
                bEn = ps.IsChildEnabled();
                if (bEn) return bEn;
            }
            return bEn;
        }

        /// <summary>
        /// Returns exactly one NodeSetting. The consumer name wins when both flags are set, and the
        /// unindexed "egdwhichipnum" is used when neither flag is set.
        /// </summary>
        private Collection<NodeSetting> GetNodeUpdatesEgd()
        {
            string instCtl = PortSetIndex.ToString("D3", CultureInfo.InvariantCulture);
            
            Collection <NodeSetting> nds;
            if (IsEgdConsumer)
            {
                instCtl = PortSetIndex.ToString("D3", CultureInfo.InvariantCulture);
                nds = new Collection<NodeSetting>
                {
                    new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "egdconswhichipnum" + instCtl)
                    {
                        Value = WhichIpNum,
                        SectionName = PortSetSectionName
                    }
                };
            }
            else if (IsEgdProducer)
            {
                nds = new Collection<NodeSetting>
                {
                    new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "egdprodwhichipnum" + instCtl)
                    {
                        Value = WhichIpNum,
                        SectionName = PortSetSectionName
                    }
                };
            }
            else

            { 
                // having no index is the old way
                nds = new Collection<NodeSetting>
                {
                    new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "egdwhichipnum")
                    {
                        Value = WhichIpNum,
                        SectionName = PortSetSectionName
                    }
                };
            }
            return nds;
        }        

        #region New Versions
        /// <summary>
        /// Writes the two unindexed names that AddOpcUaPortSettings reads, so a loaded instance
        /// writes back to the same entries.
        /// </summary>
        private Collection<NodeSetting> GetNodeUpdatesOpcUa()
        {          
            Collection<NodeSetting> nds = new Collection<NodeSetting>
            {
                new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "opcuaenabled")
                {
                    Value = Enabled,
                    SectionName = PortSetSectionName
                },
                new NodeSetting(PortSetNodeID, PortSetSectionNumber, 0, "opcuawhichipnum")
                {
                    Value = WhichIpNum,
                    SectionName = PortSetSectionName
                }
            };
            
            return nds;
        }
        #endregion 

        /// <summary>
        /// Fills this instance directly. First it probes "slport_0" to choose between the "_0"
        /// names and the plain names. Missing settings are gathered in _settingError and reported
        /// together in a single throw at the end.
        /// </summary>
        private void AddSLportSettings(List<NodeSetting> allSets, int llPortsetindex)
        {
            string sindex = string.Format("{0}", llPortsetindex);
            bool bIndexed = true;
            
            PortSetSectionName = allSets.Find(x => x.SettingName == "slport_" + sindex)?.SectionName;
            if (PortSetSectionName == null)
            {
                bIndexed = false;
                PortSetCtlInst = string.Empty;
            }
            else
            {
                PortSetCtlInst = sindex;
            }

            try
            {
                string setting = "";

                setting = "slport";
                if (bIndexed) setting = setting + "_" + sindex;

                // When slport is missing, Port, the section number and the node id keep their
                // earlier values, so the error header shows the node id as it was before the load.
                PortSetSectionName = allSets.Find(x => x.SettingName == setting)?.SectionName;
                if (PortSetSectionName == null)
                {
                    SetMissingSettingErrString(setting);
                }
                else
                {
                    PortSetSectionNumber = allSets.Find(x => x.SettingName == setting).SectionNumber;
                    PortSetNodeID = allSets.Find(x => x.SettingName == setting).NodeID;
                    Port = allSets.Find(x => x.SettingName == setting).Value;
                }

                setting = "slmedium";
                if (bIndexed) setting = setting + "_" + sindex;             
                Medium = allSets.Find(x => x.SettingName == setting)?.Value;
                if (Medium == null)
                {
                    SetMissingSettingErrString(setting);
                }

                setting = "slbaud";
                if (bIndexed) setting = setting + "_" + sindex;
                Baud = allSets.Find(x => x.SettingName == setting)?.Value;
                if (Baud == null)
                {
                    SetMissingSettingErrString(setting);
                }
                
                setting = "slenabled";
                if (bIndexed) setting = setting + "_" + sindex;
                Enabled = allSets.Find(x => x.SettingName == setting)?.Value;
                if (Enabled == null)
                {
                    SetMissingSettingErrString(setting);
                }

                for (int i = 0; i < 8; i++)
                {
                    setting = "sluseip" + (i + 1).ToString();
                    if (bIndexed) setting = setting + "_" + sindex;
                    // Missing "sluseipN" entries are set to "0" rather than added to the error, so
                    // GetNodeUpdatesSL still writes all eight.
                    SLUseIP[i] = allSets.Find(x => x.SettingName == setting)?.Value;
                    if (SLUseIP[i] == null)
                    {
                        // Don't want to error out for non-existing UseIP Settings
                        // because those also don't <g>exist</g>
                        SLUseIP[i] = "0";
                    }
                }
            }
            catch (Exception ex)
            {
                // Only unexpected exceptions reach this catch. Missing names are raised by the
                // check below, which lies outside the try and is not wrapped again.
                throw new NveException("Error Loading ServLink settings: " + ex.Message);
            }

            if (_settingError.Length > 0)
            {
                throw new NveException("Error Loading ServLink settings: " + _settingError);
            }
        }

        /// <summary>
        /// Follows the same pattern as AddSLportSettings with "llport_0" as the probe. A missing
        /// "llport" returns without any error and leaves the fields unloaded.
        /// </summary>
        private void AddLLPortSettings(List<NodeSetting> allSets, int portsetindex)
        {
            string sindex = string.Format("{0}", portsetindex);
            bool bIndexed = true;

            PortSetSectionName = allSets.Find(x => x.SettingName == "llport_" + sindex)?.SectionName;
            if (PortSetSectionName == null)
            {
                bIndexed = false;
                PortSetCtlInst = string.Empty;
            }
            else
            {
                PortSetCtlInst = sindex;
            }

            try
            {
                string setting = "";

                setting = "llport";
                if (bIndexed) setting = setting + "_" + sindex;

                PortSetSectionName = allSets.Find(x => x.SettingName == setting)?.SectionName;
                if (PortSetSectionName == null)
                {
                    return;
                }
                
                PortSetSectionNumber = allSets.Find(x => x.SettingName == setting).SectionNumber;
                PortSetNodeID = allSets.Find(x => x.SettingName == setting).NodeID;
                PortLL = allSets.Find(x => x.SettingName == setting).Value;
                              
                setting = "llwhichipnum";
                if (bIndexed) setting = setting + "_" + sindex;
                
                WhichIpNum = allSets.Find(x => x.SettingName == setting)?.Value;
                if (WhichIpNum == null)
                {
                    SetMissingSettingErrString(setting);
                }
                
                // LL has no enabled setting to read, so a found port counts as enabled.
                Enabled = "1";
            }
            catch (Exception ex)
            {
                throw new NveException("Error Loading Ladder Logic settings: " + ex.Message);
            }

            if (_settingError.Length > 0)
            {
                throw new NveException("Error Loading Ladder Logic settings: " + _settingError);
            }
        }

        #region New Versions
        /// <summary>
        /// Uses unindexed names only. A missing "opcuaenabled" returns silently; once it is found,
        /// its value becomes Enabled and "opcuawhichipnum" is required.
        /// </summary>
        private void AddOpcUaPortSettings(List<NodeSetting> allSets)
        {
            PortSetCtlInst = string.Empty;
   
            try
            {
                string setting = "";

                setting = "opcuaenabled";
                PortSetSectionName = allSets.Find(x => x.SettingName == setting)?.SectionName;
                if (PortSetSectionName == null)
                {
                    return;
                }
                
                PortSetSectionNumber = allSets.Find(x => x.SettingName == setting).SectionNumber;
                PortSetNodeID = allSets.Find(x => x.SettingName == setting).NodeID;
                Enabled = allSets.Find(x => x.SettingName == setting).Value;
               
                setting = "opcuawhichipnum";
                WhichIpNum = allSets.Find(x => x.SettingName == setting)?.Value;
                if (WhichIpNum == null)
                {
                    SetMissingSettingErrString(setting);
                }
            }
            catch (Exception ex)
            {
                throw new NveException("Error Loading OPC-UA settings: " + ex.Message);
            }

            if (_settingError.Length > 0)
            {
                throw new NveException("Error Loading OPC-UA settings: " + _settingError);
            }
        }

        #endregion 
        /// <summary>
        /// Without port names, this reads the single unindexed "egdwhichipnum" and returns null or
        /// throws. With port names, it mirrors AddMasterSlaveSettings and returns the first error
        /// instead of throwing.
        /// </summary>
        private NveException AddEgdPortSettings(List<NodeSetting> allSets, List<NodeSetting> portnamelist)
        {

            if (portnamelist.Count == 0)
            {
                // just the "wichipnum" setting
                PortSetCtlInst = string.Empty;

                try
                {
                    string setting = "";

                    setting = "egdwhichipnum";

                    PortSetSectionName = allSets.Find(x => x.SettingName == setting)?.SectionName;
                    if (PortSetSectionName == null)
                    {
                        // A node with neither indexed EGD names nor "egdwhichipnum" loads as empty
                        // without any error.
                        return null;
                    }

                    PortSetSectionNumber = allSets.Find(x => x.SettingName == setting).SectionNumber;
                    PortSetNodeID = allSets.Find(x => x.SettingName == setting).NodeID;
                    WhichIpNum = allSets.Find(x => x.SettingName == setting)?.Value;
                    if (WhichIpNum == null)
                    {
                        SetMissingSettingErrString(setting);
                    }

                    Enabled = "1";
                }
                catch (Exception ex)
                {
                    throw new NveException("Error Loading EGD settings: " + ex.Message);
                }

                if (_settingError.Length > 0)
                {
                    throw new NveException("Error Loading EGD settings: " + _settingError);
                }
            }
            else
            {
                // has children port names(s) with settings
                Enabled = "1";

                NveException exc = null;
                bool isMasterSlaveType = false;
                int count = portnamelist.Count;
                for (int i = 0; i < count; i++)
                {
                    NodeSetting nodeSet = portnamelist[i];
                    if (String.IsNullOrEmpty(nodeSet.Value))
                    {
                        continue;
                    }
                    int psidx = GetSettingIndex(nodeSet.SettingName);
                    string portNameVal = nodeSet.Value;
                    string portNameView = nodeSet.Value;

                    // process port name values
                    List<string> portParts = PortNameValParser(portNameVal);
                    if (portParts.Count == 2)
                    {
                        //check for master/slave setup
                        if (i + 1 < count)
                        {
                            string nextPN = portnamelist[i + 1].Value;
                            List<string> nextPNParts = PortNameValParser(nextPN);
                            if (nextPNParts.Count != 2)
                            {
                                exc = new NveException("Adding EGD Settings: " + nextPN + " could not be parsed");
                                break;
                            }
                            else
                            {
                                // Every EGD type groups by leading name, so "Net1 (A)" and "Net1
                                // (B)" share one parent.
                                if (portParts[0] == nextPNParts[0])
                                {
                                    isMasterSlaveType = true;
                                }
                            }                            
                        }

                        if (!isMasterSlaveType)
                        {
                            // master only
                            PortSetting masterOnlyPortSetting = new PortSetting(PortSetId, portNameVal, portNameView, psidx, PortType, NumIpsSupported);
                            // Reassigned for each single entry. AddEGDPortSetting then sets the
                            // matching flag on both this instance and the child.
                            IsEgdConsumer = nodeSet.SettingName.StartsWith("egdcons", StringComparison.CurrentCultureIgnoreCase);
                            exc = AddEGDPortSetting(ref masterOnlyPortSetting, allSets, psidx, IsEgdConsumer);
                            if (exc != null) break;
                            ListSettings.Add(masterOnlyPortSetting);
                        }
                        else
                        {
                            // The group parent is named by the leading name, for example "Net1".
                            // It gets no EGD fields or flags of its own.
                            PortSetting masterPortSetting = new PortSetting(PortSetId, portParts[0], portNameView, psidx, PortType, NumIpsSupported);
                            
                            //slave settings
                            
                            int numDevs;
                            // The current entry matches its own leading name, so it is counted in
                            // numDevs, and the skip below works as in AddMasterSlaveSettings.
                            exc = AddChildrenToEGDPortSetting(ref masterPortSetting, out numDevs, allSets, portParts[0]);
                            if (exc != null) break;

                            ListSettings.Add(masterPortSetting);
                            if (numDevs > 0)
                            {
                                // main loop will add 1
                                i += numDevs - 1;
                            }
                        }

                        isMasterSlaveType = false;
                    }
                    else
                    {
                        exc = new NveException("Adding EGD Settings: " + portNameVal + " could not be parsed");
                        break;
                    }
                }

                return exc;
            }

            return null;
        }

        /// <summary>
        /// The first call writes a header with PortSetId and the current node id, and each call
        /// appends " : " and the name. Missing slbaud and slenabled give the header followed by " :
        /// slbaud : slenabled".
        /// </summary>
        private void SetMissingSettingErrString(string err)
        {
            if (_settingError.Length == 0)
            {
                _settingError = "Failed to read " + PortSetId + " settings for Node: " + PortSetNodeID.ToString();
            }
            _settingError += " : " + err;
        }

        private bool IsNameMatching(string sParent, string sVal)
        {
            if (PortType == EnPortType.PORT_MODBUS || PortType == EnPortType.PORT_EGD)
            {
                // This matches the parent name, taken literally, at the start of the value, then
                // optional spaces and bracketed text, so "Net1" matches "Net1 (Port 3)" and
                // "Net1(Port 3)". Other types require the whole value to equal the parent, ignoring case.
                string pattern = @"^\s*" + Regex.Escape(sParent) + @"\s*\(.+\)";
                // The regex branch is case-sensitive and requires the bracket part, so a bare
                // "Net1" does not match "Net1".
                return Regex.IsMatch(sVal, pattern);
            }
            else
            {
                return sParent.Equals(sVal, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Inclusive at both ends. A name without digits gives -1, which falls outside any range
        /// that starts at 0 or above.
        /// </summary>
        public static bool IsNameInRange(string s, int start, int end)
        {
            int sidx = GetSettingIndex(s);
            if (sidx >= start && sidx <= end)
            {
                return true;
            }
            return false;
        }

        private static bool IsControlAddedToPortName(string s)
        {
            // anything after the portsetxxx
            string pattern =  @"\w+_\d+";
            return Regex.IsMatch(s, pattern);
        }
        
        private static int GetSettingIndex(string s)
        {
            // get the a group of digits if there are any
            string idx = Regex.Match(s, @"\d+").Value;
            if (idx.Length == 0)
            {
                return -1;
            }

            return Int32.Parse(idx, CultureInfo.InvariantCulture);
        }

        private static List<string> PortNameValParser(string portNameVal)
        {
            List<string> ls = new List<string>();

            // The capture group keeps the bracketed text in the result, and the greedy ".+" runs
            // from the first "(" to the last ")". "Net1 (Port 3)" splits into "Net1 ", "(Port 3)"
            // and "".
            string[] sections = Regex.Split(portNameVal, @"(\(.+\))");
            foreach (string s in sections)
            {
                // Only zero-length pieces are dropped. A trailing space after the bracket trims to
                // an empty third part, and callers reject that value because they expect exactly
                // two parts.
                if (s.Length > 0)
                {
                    ls.Add(s.Trim());
                }
            }

            return ls;
        }
    }
}
