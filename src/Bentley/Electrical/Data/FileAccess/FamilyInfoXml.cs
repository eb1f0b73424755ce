/*
 * Models the parts of an electrical family description: core tags, roles, role items, connection
 * points and symbol cross-references. CoreTag and FamilyRole read their cross-reference, roles and
 * role items lazily from the FamilyInfo passed to their constructors and cache the result. A
 * lowercase FamilyType of "compound" makes each lookup pass the owning core tag's name, so results
 * are scoped per tag. Any other type uses the family-wide lookup. Many string getters turn null
 * into an empty string, so callers can compare without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Electrical.Data.Db;
using System.IO;

namespace Bentley.Electrical.Data.FileAccess
{
    /// <summary>
    /// Class to represent CoreTag on Electrical Family Info XML
    /// </summary>
    public class CoreTag
    {
        private string m_name = String.Empty;

        private Bentley.Electrical.Data.FileAccess.FamilyInfo m_familyInfo;

        /// <summary>
        /// The familyInfo given here is used by every lazy lookup below, so it and its FamilyType
        /// must be non-null before Xref or Roles is read.
        /// </summary>
        public CoreTag(Bentley.Electrical.Data.FileAccess.FamilyInfo familyInfo)
        {
            this.m_familyInfo = familyInfo;
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        private xRef m_Xref;
        /// <summary>
        /// Returns the Xref information for CoreTag
        /// </summary>
        public xRef Xref
        {
            // A cached value is reused unless it is null or its SymbolName is null; otherwise the
            // lookup runs again and its result replaces the cache. Setting Xref first skips the
            // lookup entirely.
            get
            {
                //get from family info object
                if (m_Xref != null && !m_Xref.IsNull)
                    return m_Xref;

                //get xref
                if (this.m_familyInfo.FamilyType.ToLower() == "compound")
                {
                    m_Xref = this.m_familyInfo.GetXref(Name);
                }
                else
                {
                    m_Xref = this.m_familyInfo.GetXref();
                }
                return m_Xref;
            }
            set
            {
                m_Xref = value;
            }
        }

        private List<FamilyRole> m_Roles;
        /// <summary>
        /// Returns list of Roles for CoreTag
        /// </summary>
        public List<FamilyRole> Roles
        {
            // The result is cached only when the lookup returns a non-null list; a null result
            // triggers the lookup again on the next read. With no setter, the list can only come
            // from FamilyInfo.
            get
            {//get from family info object
                if (m_Roles == null)
                {
                    if (this.m_familyInfo.FamilyType.ToLower() == "compound")
                    {
                        this.m_Roles = this.m_familyInfo.GetFamilyRoles(this.Name);
                    }
                    else
                    {
                        this.m_Roles = this.m_familyInfo.GetFamilyRoles();
                    }
                    return m_Roles;
                }
                return m_Roles;
            }
        }
    }
    /// <summary>
    /// Represents Role object
    /// </summary>
    public class FamilyRole
    {
        private string m_coreTag = string.Empty;
        private string m_Desc = string.Empty;
        private string m_name = string.Empty;
        private List<FamilyRoleItem> m_RoleItems = null;
        private FamilyInfo m_familyInfo = null;
        /// <summary>
        /// Constructor that takes the family info the role belongs to
        /// </summary>
        /// <param name="familyInfo"></param>
        public FamilyRole(FamilyInfo familyInfo)
        {
            this.m_familyInfo = familyInfo;
        }

        public  string CoreTag
        {
            get
            {
                return m_coreTag;
            }
            set
            {
                m_coreTag = value;
            }
        }

        public string Desc
        {
            // A stored null or empty value is returned as an empty string. Name below follows the
            // same rule.
            get
            {
                if (!String.IsNullOrEmpty(m_Desc))
                    return m_Desc;
                else
                    return string.Empty;
            }
            set
            {
                m_Desc = value;
            }
        }

        public string Name
        {
            get
            {
                if (!String.IsNullOrEmpty(m_name))
                    return m_name;
                return string.Empty;
            }
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Returns list of RoleItems if exists otherwise returns empty List
        /// </summary>
        public List<FamilyRoleItem> RoleItems
        {
            // For compound families the role's CoreTag scopes the lookup, so CoreTag must be set
            // before the first read. This role itself is passed in both cases. As with
            // CoreTag.Roles, only a non-null result is cached.
            get
            {
                if (m_RoleItems == null)
                {

                    //get from family info object
                    if (this.m_familyInfo.FamilyType.ToLower() == "compound")
                    {
                        this.m_RoleItems = this.m_familyInfo.GetFamilyRoleItems(this.CoreTag, this);
                    }
                    else
                    {
                        this.m_RoleItems = this.m_familyInfo.GetFamilyRoleItems(this);
                    }

                    return m_RoleItems;
                }
                return m_RoleItems;
            }
        }

    }

    /// <summary>
    /// Each string getter returns an empty string when the stored value is null or empty.
    /// </summary>
    public class FamilyRoleItem
    {
        private string m_name = string.Empty;
        private string m_symbolName = string.Empty;
        private string m_number = string.Empty;
        private List<CP> m_CPs = new List<CP>();

        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(m_name))
                    return m_name;
                else
                    return String.Empty;
            }
            set
            {
                m_name = value;
            }
        }

        public string SymbolName
        {
            get
            {
                if (!string.IsNullOrEmpty(m_symbolName))
                    return m_symbolName;
                else
                    return String.Empty;
            }
            set
            {
                m_symbolName = value;
            }
        }

        public string Number
        {
            get
            {
                if (!string.IsNullOrEmpty(m_number))
                    return m_number;
                else
                    return String.Empty;
            }
            set
            {
                m_number = value;
            }
        }

        public IEnumerable<CP> CPObjs;
        public List<CP> CPs
        {
            // When the field has been set to null, each read returns a new empty list, so items
            // added to that list are lost. The field starts as an empty list, which does keep
            // additions.
            get
            {
                if (m_CPs != null)
                    return m_CPs;
                else
                    return new List<CP>();
            }
            set
            {
                m_CPs = value;
            }
        }
    }

    public class CP
    {
        private string m_potentialGroup = String.Empty;
        private string m_name = String.Empty;

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        public  string PotentialGroup
        {
            get
            {
                if (!string.IsNullOrEmpty(m_potentialGroup))
                    return m_potentialGroup;
                else return string.Empty;
            }
            // The comparison leaves the end result the same as a plain assignment. A null value
            // can be stored, but the getter still reports an empty string.
            set
            {
                if (this.m_potentialGroup == null || !this.m_potentialGroup.Equals(value))
                {
                    m_potentialGroup = value;
                }
            }
        }

    }

    /// <summary>
    /// Class to represent xRef object for symbol in XML file
    /// </summary>
    public class xRef
    {
        private string m_symbolName = string.Empty;
        public xRef()
        {
            SymbolName = "";
        }

        public string SymbolName
        {
            get
            {
                return m_symbolName;
            }
            set
            {
                m_symbolName = value;
            }
        }
        /// <summary>
        /// Determines if the xRef instance is null
        /// </summary>
        public bool IsNull
        {
            // Only a null SymbolName counts as null. The constructor sets an empty string, so a
            // new xRef is not null and passes CoreTag.Xref's cache check.
            get
            {
                return m_symbolName == null;
            }
        }

        /// <summary>
        /// These offsets are nullable, so an unset offset (null) stays distinct from an offset of
        /// zero.
        /// </summary>
        public double? xOffset { get; set; }
        public double? yOffset { get; set; }
        public bool isRelativeToOrigin { get; set; }
    }
}
