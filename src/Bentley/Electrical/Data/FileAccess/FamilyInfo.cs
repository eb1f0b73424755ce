/*
 * Loads a device-family XML file from a catalog folder, exposes its descriptions, core tags,
 * roles, role choices and cross-reference placement, and writes the same structure back out. The
 * file constructor resolves the path through the DBDevice callback when the callback reports a PW
 * path, then loads the document and caches the name, type and version of the first deviceFamily
 * element. That version decides how descriptions are parsed. Descriptions and core tags are read
 * lazily from the one shared document on first property access, while the internal Get methods
 * query it on every call. SaveFamilyXML rebuilds the document from the cached properties, nesting
 * roles under core elements for compound families and directly under deviceFamily otherwise, and
 * always stamps version 4.0. Most read errors are shown in a message box and replaced by empty or
 * default results.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;
using BRISATIX.ECAD.DAL;

namespace Bentley.Electrical.Data.FileAccess
{
    /// <summary>
    /// GetFamilyDescription matches desc elements against each member's ToString, so every name
    /// must equal the literal name AddDescriptions writes; renaming a member stops its description
    /// from loading.
    /// </summary>
    enum FamilyDescs
    {
        Description_001,
        Description_002,
        Description_003,
        PartNumber,
        CableType,
        Gauge
    }

    /// <summary>
    /// One instance owns one parsed family document, and the CoreTag and FamilyRole objects it
    /// creates keep a reference back to it.
    /// </summary>
    public class FamilyInfo
    {
        /// <summary>
        /// Compared against the lowercased FamilyType in SaveFamilyXML to choose the nested core
        /// layout.
        /// </summary>
        internal const string CMPD_FAMILY_TYPE = "compound";
        /// <summary>
        /// Version written by every save; only a document carrying exactly this version string has
        /// its descriptions read with phraseid attributes.
        /// </summary>
        private const string FAMILY_FILE_VER = "4.0";
        /// <summary>
        /// Shared source for every query; the default constructor and a missing file give an empty
        /// document, while the early return in the file constructor leaves it unset.
        /// </summary>
        private XDocument m_familyFile;
        /// <summary>
        /// Filled from the first deviceFamily element; it stays empty when there is none, which
        /// sends descriptions down the older text-parsing path.
        /// </summary>
        private string m_familyVersion = string.Empty;
        private string m_familyType = string.Empty;
        private string m_familyName = string.Empty;

        /// <summary>
        /// Starts with an empty document, so the description properties yield empty values and
        /// CoreTags yields a single unnamed core tag.
        /// </summary>
        public FamilyInfo()
        {
            this.m_familyFile = new XDocument();
        }

        public FamilyInfo(string catalogPath, string familyFileName)
        {
            string familyFilePath = Path.Combine(catalogPath, familyFileName);
            // Any exception from the callbacks is swallowed, and loading continues with whatever
            // path familyFilePath holds at that point.
            try
            {
                // Only when the callback reports a PW path is the file copied out and the path
                // exchanged for a working file.
                if ((bool)DBDevice.GetInstance().CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWPath, familyFilePath }))
                {
                    // If the callback reports it unavailable, the constructor returns before
                    // loading, so the document, name, type and version are never set from the
                    // file.
                    if (!(bool)DBDevice.GetInstance().CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.IsPWAvailable, null }))
                    {
                        return;
                    }

                    // CopyOut is requested first; the path that GetWorkingFile then returns
                    // replaces the catalog path for loading.
                    DBDevice.GetInstance().CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.CopyOut, familyFilePath });
                    familyFilePath = (string)DBDevice.GetInstance().CallBackPWAPI.Invoke(null, new object[] { EDAL_CALL_PWAPI.GetWorkingFile, familyFilePath });
                }
            }
            catch
            { }

            // A missing file leaves m_familyFile as an empty document.
            if (File.Exists(familyFilePath))
            {
                // XDocument.Load sits outside both try blocks, so a malformed file throws out of
                // the constructor.
                this.m_familyFile = XDocument.Load(familyFilePath);
            }
            else
            {
                this.m_familyFile = new XDocument();
            }
            
            try
            {
                // The query is deferred and runs three times below, each time taking the first
                // deviceFamily element in document order.
                var deviceFamilies = from deviceFamily in this.m_familyFile.Descendants("deviceFamily")
                                     select new { name = deviceFamily.Attribute("name"), type = deviceFamily.Attribute("type"), version = deviceFamily.Attribute("version") };
                // An empty document makes FirstOrDefault return null and a missing attribute gives
                // null, so either case throws here into the message box; because the fields are
                // assigned only after all three reads, a failure leaves name, type and version all
                // empty.
                string familyName = deviceFamilies.FirstOrDefault().name.Value;
                string familyType = deviceFamilies.FirstOrDefault().type.Value;
                string familyVersion = deviceFamilies.FirstOrDefault().version.Value;

                this.m_familyName = familyName;
                this.m_familyType = familyType;
                this.m_familyVersion = familyVersion;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// SaveFamilyXML calls ToLower on this, so it must not be null when saving.
        /// </summary>
        public string FamilyType
        {
            get { return m_familyType; }
            set { m_familyType = value; }
        }

        /// <summary>
        /// Loaded from the file's name attribute; SaveFamilyXML writes its familyName argument as
        /// the name instead of this value.
        /// </summary>
        public string Name
        {
            get { return m_familyName; }
            set { m_familyName = value; }
        }

        private Desc m_Desc_001;
        public Desc Desc_001
        {
            get
            {
                // A null or IsNull value, including one assigned through the setter, makes the
                // next read reload from the document; if GetFamilyDescription returns null after
                // an error, the getter returns null and retries on the next read.
                if (m_Desc_001 == null || m_Desc_001.IsNull)
                {
                    m_Desc_001 = GetFamilyDescription(FamilyDescs.Description_001);
                }
                return m_Desc_001;
            }
            set{ m_Desc_001 = value;}
        }

        private Desc m_Desc_002;
        public Desc Desc_002
        {
            get
            {
                // Same lazy reload as Desc_001, for Description_002.
                if (m_Desc_002 == null || m_Desc_002.IsNull)
                {
                    m_Desc_002 = GetFamilyDescription(FamilyDescs.Description_002);
                }
                return m_Desc_002;
            }
            set { m_Desc_002 = value; }
        }

        private Desc m_Desc_003;
        public Desc Desc_003
        {
            get
            {
                // Same lazy reload as Desc_001, for Description_003.
                if (m_Desc_003 == null || m_Desc_003.IsNull)
                {
                    m_Desc_003 = GetFamilyDescription(FamilyDescs.Description_003);
                }
                return m_Desc_003;
            }
            set { m_Desc_003 = value; }
        }

        private Desc m_PartNumber;
        public Desc PartNumber
        {
            get
            {
                // Same lazy reload as Desc_001, for the PartNumber desc.
                if (m_PartNumber==null||m_PartNumber.IsNull)
                {
                    m_PartNumber = GetFamilyDescription(FamilyDescs.PartNumber);
                }
                return m_PartNumber;
            }
            set { m_PartNumber = value; }
        }

        private Desc m_CableType;
        public Desc CableType
        {
            get
            {
                // Same lazy reload as Desc_001, for the CableType desc, which AddDescriptions
                // writes only for cable families.
                if (m_CableType==null||m_CableType.IsNull)
                {
                   m_CableType = GetFamilyDescription(FamilyDescs.CableType);
                }
                return m_CableType;
            }
            set { m_CableType = value; }
        }

        private Desc m_Gauge;
        public Desc Gauge
        {
            get 
            {
                // Same lazy reload as Desc_001, for the Gauge desc, which is also saved only for
                // cable families.
                if (m_Gauge==null||m_Gauge.IsNull)
                {
                    m_Gauge = GetFamilyDescription(FamilyDescs.Gauge);
                }
                return m_Gauge; 
            }
            set { m_Gauge = value; }
        }

        private List<CoreTag> m_CoreTags;
        public List<CoreTag> CoreTags
        {
            get 
            {
                // Loaded once on first read and never reloaded; with no setter, callers change
                // core tags by editing this list, which SaveFamilyXML then writes.
                if (m_CoreTags == null)
                {
                    m_CoreTags = GetCoreTags();
                }
                return m_CoreTags; 
            }
        }

        /// <summary>
        /// Returns the text and phrase id of the first desc whose name attribute equals the enum
        /// member name, an empty Desc when none matches, or null after a read error.
        /// </summary>
        private Desc GetFamilyDescription(FamilyDescs familyDesc)
        {
            Desc desc = new Desc();
            try
            {
                // Version 4.0 files store the phrase id as an attribute and the plain text as
                // element content.
                if (m_familyVersion == FAMILY_FILE_VER)
                {
                    // Each desc scanned before the match needs a name attribute and the match
                    // needs a phraseid attribute, or FirstOrDefault throws into the catch.
                    IEnumerable<Desc> descs = from deviceFamily in this.m_familyFile.Descendants("desc")
                                              where deviceFamily.Attribute("name").Value.Equals(familyDesc.ToString())
                                              select new Desc { PhraseId = deviceFamily.Attribute("phraseid").Value, Text = deviceFamily.Value };
                    if (descs != null)
                    {
                        // No match gives null here, which the check after the try replaces with a
                        // new Desc.
                        desc = descs.FirstOrDefault();
                    }
                }
                else
                {
                    // Older files keep the text as element content, possibly wrapped in literal
                    // CDATA markup, and have no phrase id.
                    XElement descElement = this.m_familyFile.Descendants("desc").Where(desc1 => desc1.Attribute("name").Value.Equals(familyDesc.ToString())).FirstOrDefault();

                    int length = 0, xmlCDATAStart = 0, xmlCDataEnd = 0;
                    if (descElement != null)
                    {
                        // Text is cut from 8 characters past the first '!' up to the first ']':
                        // for <![CDATA[Motor]]> the '!' is at 1, so the start is 9, the ']' is at
                        // 14, and the length of 5 gives Motor.
                        xmlCDATAStart = descElement.Value.IndexOf("!");
                        xmlCDataEnd = descElement.Value.IndexOf("]");
                        // Without a '!', or when the first ']' lies less than 8 characters past
                        // it, the whole value is kept, so Hi! stays Hi!; a ']' exactly 8 past
                        // gives empty text.
                        if (xmlCDATAStart != -1 && xmlCDataEnd >= xmlCDATAStart + 8)
                        {
                            xmlCDATAStart += 8;
                            length = xmlCDataEnd - xmlCDATAStart;
                            desc.Text = descElement.Value.Substring(xmlCDATAStart, length);
                            // An empty phrase id rather than null lets SaveFamilyXML write it as
                            // an attribute.
                            desc.PhraseId = "";
                        }
                        else
                        {
                            desc.Text = descElement.Value;
                            desc.PhraseId = "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                // Returning null here bypasses the empty-Desc fallback below, so callers get null
                // rather than an empty Desc.
                return null;
            }
            if (desc == null)
            {
                desc = new Desc();
            }
            return desc;
        }

        /// <summary>
        /// Always returns at least one core tag: one per core element, or a single unnamed tag when
        /// there are none or a core lacks a name attribute.
        /// </summary>
        private List<CoreTag> GetCoreTags()
        {
            List<CoreTag> coreTags = new List<CoreTag>();
            try
            {
                // ToList runs the deferred query inside the try, so a missing name is caught
                // before the assignment and the list stays empty.
                coreTags = (from core in this.m_familyFile.Descendants("core")
                            select new CoreTag(this) { Name = core.Attribute("name").Value }).ToList();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            // SaveFamilyXML's non-compound branch reads the first core tag's Xref and Roles, and
            // this placeholder guarantees that tag exists.
            if (coreTags.Count == 0)
            {
                CoreTag coreTag = new CoreTag(this);
                coreTag.Name = "";
                coreTags.Add(coreTag);
            }

            return coreTags;
        }

        /// <summary>
        /// Collects every symbolRef in the whole document regardless of its parent, each with an
        /// empty CoreTag; one symbolRef without a name attribute yields an empty list.
        /// </summary>
        internal List<FamilyRole> GetFamilyRoles()
        {
            List<FamilyRole> roles = null;
            try
            {
                var roles1 = from symbolRef in this.m_familyFile.Descendants("symbolRef")
                             select new { symbolRef, descAttribute = symbolRef.Attribute("desc") };
                if (roles1 != null)
                {
                    IEnumerable<FamilyRole> familyRoles = from d in roles1
                                                        select new FamilyRole(this)
                                                        {
                                                            // A missing desc attribute becomes an empty string,
                                                            // so AddRole can write it back without a null
                                                            // attribute value.
                                                            Name = d.symbolRef.Attribute("name").Value,
                                                            Desc = d.descAttribute==null? String.Empty:d.descAttribute.Value,
                                                            CoreTag = ""
                                                        };
                    if (familyRoles!=null)
                    {
                        // ToList is where the deferred queries run, so attribute errors surface
                        // inside the try.
                        roles = familyRoles.ToList();
                    }
                }
            }
            catch (Exception ex)
            {

                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            if (roles == null)
            {
                roles = new List<FamilyRole>();
            }

            return roles;
        }

        /// <summary>
        /// Keeps only symbolRef elements whose parent's name attribute equals coreTag in a
        /// case-sensitive match, which is the layout AddCoreTag writes; a scanned parent without a
        /// name attribute empties the result.
        /// </summary>
        internal List<FamilyRole> GetFamilyRoles(string coreTag)
        {
            List<FamilyRole> roles = null;
            try
            {
                var roles1 = from core in this.m_familyFile.Descendants("symbolRef").Where(core => core.Parent.Attribute("name").Value.Equals(coreTag))
                             select new { core, descAttribute = core.Attribute("desc") };
                if (roles1 != null)
                {
                    IEnumerable<FamilyRole> familyRoles = from d in roles1
                                                        select new FamilyRole(this)
                                                        {
                                                            Name = d.core.Attribute("name").Value,
                                                            Desc = d.descAttribute == null ? String.Empty : d.descAttribute.Value,
                                                            CoreTag = coreTag
                                                        };
                    if (familyRoles != null)
                    {
                        roles = familyRoles.ToList();
                    }
                }
            }
            catch (Exception ex)
            {

                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            if (roles == null)
            {
                roles = new List<FamilyRole>();
            }

            return roles;
        }

        /// <summary>
        /// Returns the choices under the symbolRef named role.Name in a case-sensitive match; since
        /// AddRole lowercases saved names, a role name with capitals finds nothing in a saved file.
        /// </summary>
        internal List<FamilyRoleItem> GetFamilyRoleItems(FamilyRole role)
        {
            List<FamilyRoleItem> roleItems = null;
            try
            {
                // Every choice's parent needs a name attribute, and each match needs name, number
                // and symbolName attributes; any gap empties the whole list through the catch.
                IEnumerable<FamilyRoleItem> rolseItems1 = from choice in this.m_familyFile.Descendants("choice").Where(choice => choice.Parent.Attribute("name").Value.Equals(role.Name))
                                                          select new FamilyRoleItem
                                                          {
                                                              Name = choice.Attribute("name").Value,
                                                              Number = choice.Attribute("number").Value,
                                                              SymbolName = choice.Attribute("symbolName").Value,
                                                              CPs = choice.Descendants("xcp").ToList().ConvertAll<CP>(delegate(XElement xpc)
                           {
                               // Descendants finds xcp elements at any depth under the choice, and
                               // each needs name and potgrp attributes.
                               return new CP { Name = xpc.Attribute("name").Value, PotentialGroup = xpc.Attribute("potgrp").Value };
                           })
                                                          };
                if (rolseItems1 != null)
                {
                    roleItems = rolseItems1.ToList();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            if (roleItems == null)
            {
                roleItems = new List<FamilyRoleItem>();
            }

            return roleItems;
        }

        /// <summary>
        /// Also requires the choice's grandparent, the core element in the compound layout, to be
        /// named coreTag; that check runs first, so every choice's grandparent needs a name
        /// attribute.
        /// </summary>
        internal List<FamilyRoleItem> GetFamilyRoleItems(string coreTag, FamilyRole role)
        {
            List<FamilyRoleItem> roleItems = null;
            try
            {
                IEnumerable<FamilyRoleItem> rolseItems1 = from choice in this.m_familyFile.Descendants("choice").Where(choice => choice.Parent.Parent.Attribute("name").Value.Equals(coreTag) && choice.Parent.Attribute("name").Value.Equals(role.Name))
                                                          select new FamilyRoleItem
                                                          {
                                                              Name = choice.Attribute("name").Value,
                                                              Number = choice.Attribute("number").Value,
                                                              SymbolName = choice.Attribute("symbolName").Value,
                                                              CPs = choice.Descendants("xcp").ToList().ConvertAll<CP>(delegate(XElement xpc)
                           {
                               return new CP { Name = xpc.Attribute("name").Value, PotentialGroup = xpc.Attribute("potgrp").Value };
                           })
                                                          };
                if (rolseItems1 != null)
                {
                    roleItems = rolseItems1.ToList();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            if (roleItems == null)
            {
                roleItems = new List<FamilyRoleItem>();
            }

            return roleItems;
        }

        /// <summary>
        /// GetX and GetY read fields 0 and 1 of the same ip string.
        /// </summary>
        private double? GetX(string coordinates)
        {
            return this.parseIP(coordinates, 0);
        }

        private double? GetY(string coordinates)
        {
            return this.parseIP(coordinates, 1);
        }

        /// <summary>
        /// Splits on single spaces and parses with the current culture, returning null for a
        /// missing or unparsable field: 12.5 -3 gives 12.5 and -3, 12.5 alone gives a null y, and 1
        /// followed by two spaces and 2 leaves an empty second field, so y is null.
        /// </summary>
        private double? parseIP(string ip, int index)
        {
            string[] parts = ip.Split(' ');
            if (parts.Length > index && Double.TryParse(parts[index], out double num))
            {
                return num;
            }
            return null;
        }

        /// <summary>
        /// Returns the first xref anywhere in the document, or a new default xRef when there is
        /// none or it lacks symbolName, ip or abs.
        /// </summary>
        internal xRef GetXref()
        {
            xRef xRef = null;
            try
            {
                // FirstOrDefault evaluates only the first xref, so later ones are never checked;
                // abs counts as true only for true in any letter case, so 1 or yes gives false.
                IEnumerable<xRef> xRefs = from xref in this.m_familyFile.Descendants("xref")
                                          select new xRef
                                          {
                                              SymbolName = xref.Attribute("symbolName").Value,
                                              xOffset = GetX(xref.Attribute("ip").Value),
                                              yOffset = GetY(xref.Attribute("ip").Value),
                                              isRelativeToOrigin = xref.Attribute("abs").Value.Equals("true", StringComparison.OrdinalIgnoreCase)
                                          };
                if (xRefs != null)
                {
                    xRef = xRefs.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            if (xRef == null)
            {
                xRef = new xRef();
            }

            return xRef;
        }

        /// <summary>
        /// Takes the first xref whose parent is named coreTag, matching what AddCoreTag writes; any
        /// xref scanned before the match must have a named parent.
        /// </summary>
        internal xRef GetXref(string coreTag)
        {
            xRef xRef = null;
            try
            {
                IEnumerable<xRef> xRefs = from xref in this.m_familyFile.Descendants("xref").Where(xref => xref.Parent.Attribute("name").Value.Equals(coreTag))
                                          select new xRef
                                          {
                                              SymbolName = xref.Attribute("symbolName").Value,
                                              xOffset = GetX(xref.Attribute("ip").Value),
                                              yOffset = GetY(xref.Attribute("ip").Value),
                                              isRelativeToOrigin = xref.Attribute("abs").Value.Equals("true", StringComparison.OrdinalIgnoreCase)
                                          };
                if (xRefs != null)
                {
                    xRef = xRefs.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            if (xRef == null)
            {
                xRef = new xRef();
            }

            return xRef;
        }

        /// <summary>
        /// Rebuilds the whole family document from the cached properties and overwrites familyName
        /// plus .xml in catalogPath.
        /// </summary>
        public void SaveFamilyXML(string catalogPath, string familyName)
        {
            string file = familyName + ".xml";
            string filePath = Path.Combine(catalogPath, file);
            // Compound families nest each core tag with its own xref and roles; other types write
            // only the first core tag's xref and roles straight under deviceFamily, where
            // GetFamilyRoles() and GetXref() read them back.
            if (this.FamilyType.ToLower() == CMPD_FAMILY_TYPE)
            {

                // The version is always FAMILY_FILE_VER, so a saved file is read back through the
                // phraseid branch of GetFamilyDescription.
                XElement xFamily = new XElement("deviceFamily",
                                               new XAttribute("name", familyName),
                                               new XAttribute("type", this.FamilyType.ToLower()),
                                               new XAttribute("version", FAMILY_FILE_VER),
                                               new XElement(AddDescriptions(this.FamilyType.ToLower())),
                                               from coreTag in this.CoreTags
                                               select new XElement(AddCoreTag(coreTag)));
                xFamily.Save(filePath);
            }
            else
            {
                // CoreTags always holds at least one tag, so the first exists here; any further
                // core tags are not written in this branch.
                XElement xFamily = new XElement("deviceFamily",
                                               new XAttribute("name", familyName),
                                               new XAttribute("type", this.FamilyType.ToLower()),
                                               new XAttribute("version", FAMILY_FILE_VER),
                                               new XElement(AddDescriptions(this.FamilyType.ToLower())),
                                               new XElement(AddXref(this.CoreTags.FirstOrDefault().Xref)),
                                               from role in this.CoreTags.FirstOrDefault().Roles
                                               select new XElement(AddRole(role)));
                xFamily.Save(filePath);
            }
        }

        /// <summary>
        /// Cable families get six descs and every other type four; Gauge takes order 5 and
        /// CableType order 6, the reverse of the enum, and since XAttribute rejects null, every
        /// PhraseId read here must be non-null.
        /// </summary>
        private XElement AddDescriptions(string familyType)
        {
            if (familyType == "cable")
            {
                return new XElement("descs",
                                           new XElement("desc",new XAttribute("order","1"),
                                                              new XAttribute("name", "Description_001"),
                                                              new XAttribute("phraseid",this.Desc_001.PhraseId),
                                                              this.Desc_001.Text),
                                           new XElement("desc", new XAttribute("order","2"),
                                                              new XAttribute("name", "Description_002"),
                                                              new XAttribute("phraseid",this.Desc_002.PhraseId),
                                                              this.Desc_002.Text),
                                           new XElement("desc", new XAttribute("order","3"),
                                                              new XAttribute("name", "Description_003"),
                                                              new XAttribute("phraseid",this.Desc_003.PhraseId),
                                                              this.Desc_003.Text),
                                           new XElement("desc", new XAttribute("order","4"),
                                                              new XAttribute("name", "PartNumber"),
                                                              new XAttribute("phraseid",this.PartNumber.PhraseId),
                                                              this.PartNumber.Text),
                                            new XElement("desc", new XAttribute("order","5"),
                                                              new XAttribute("name", "Gauge"),
                                                              new XAttribute("phraseid", this.Gauge.PhraseId),
                                                              this.Gauge.Text),
                                           new XElement("desc", new XAttribute("order","6"),
                                                              new XAttribute("name", "CableType"),
                                                              new XAttribute("phraseid",this.CableType.PhraseId),
                                                              this.CableType.Text));
            }
            else
            {
                 return new XElement("descs",
                                           new XElement("desc", new XAttribute("order","1"),
                                                              new XAttribute("name", "Description_001"),
                                                              new XAttribute("phraseid",this.Desc_001.PhraseId),
                                                              this.Desc_001.Text),
                                           new XElement("desc", new XAttribute("order","2"),
                                                              new XAttribute("name", "Description_002"),
                                                              new XAttribute("phraseid",this.Desc_002.PhraseId),
                                                              this.Desc_002.Text),
                                           new XElement("desc", new XAttribute("order","3"),
                                                              new XAttribute("name", "Description_003"),
                                                              new XAttribute("phraseid",this.Desc_003.PhraseId),
                                                              this.Desc_003.Text),
                                           new XElement("desc", new XAttribute("order","4"),
                                                              new XAttribute("name", "PartNumber"),
                                                              new XAttribute("phraseid",this.PartNumber.PhraseId),
                                                              this.PartNumber.Text));
            }
        }

        /// <summary>
        /// Writes a core holding its xref and roles, the parent and grandparent structure that the
        /// coreTag overloads of GetFamilyRoles, GetFamilyRoleItems and GetXref filter on.
        /// </summary>
        private XElement AddCoreTag(CoreTag coreTag)
        {
            return new XElement("core", new XAttribute("name", coreTag.Name),
                                         new XElement(AddXref(coreTag.Xref)),
                                         from role in coreTag.Roles
                                         select new XElement(AddRole(role)));
        }

        /// <summary>
        /// Lowercases the role name; role.Desc must be non-null because XAttribute rejects null,
        /// which GetFamilyRoles ensures for loaded roles.
        /// </summary>
        private XElement AddRole(FamilyRole role)
        {
            return new XElement("symbolRef", new XAttribute("name", role.Name.ToLower()),
                                              new XAttribute("desc", role.Desc),
                                              from roleItem in role.RoleItems
                                              select new XElement(AddRoleItem(roleItem)));
        }

        /// <summary>
        /// Choice names are lowercased while symbolName and number are written as given; a null
        /// PotentialGroup becomes an empty potgrp, so the attribute the reader requires is always
        /// present.
        /// </summary>
        private XElement AddRoleItem(FamilyRoleItem roleItem)
        {
            return new XElement("choice", new XAttribute("name", roleItem.Name.ToLower()),
                                          new XAttribute("symbolName", roleItem.SymbolName),
                                          new XAttribute("number", roleItem.Number),
                                          from cPoint in roleItem.CPs
                                          select new XElement("xcp", new XAttribute("name", cPoint.Name),
                                                                     new XAttribute("potgrp", cPoint.PotentialGroup == null ? string.Empty : cPoint.PotentialGroup))
                                   );
        }

        private XElement AddXref(xRef xref)
        {
            // A null nullable double prints as an empty string, so a missing x with y of 5 gives
            // the ip " 5", which parseIP reads back as null and 5; both sides use the current
            // culture.
            string ip = xref.xOffset.ToString()+" "+xref.yOffset.ToString();
            // The name attribute is always empty, and abs is the bool written in lowercase,
            // matching the case-insensitive read in GetXref.
            return new XElement("xref", new XAttribute("name", ""),
                                        new XAttribute("symbolName", xref.SymbolName),
                                        new XAttribute("abs", xref.isRelativeToOrigin.ToString().ToLower()),
                                        new XAttribute("ip", ip)
                                       );
        }
    }
}
