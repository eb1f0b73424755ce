/*
 * Numbers six family description fields from 0 to 5: three numbered descriptions, then part
 * number, gauge and cable type.
 */
using System.Windows.Forms;
using System.IO;
using Bentley.Electrical.Data.Db;

namespace Bentley.Electrical.Data.FileAccess
{
    public enum FamilyDescs
    {
        Description_001 = 0,
        Description_002 = 1,
        Description_003 = 2,
        PartNumber = 3,
        Gauge = 4,
        CableType = 5,
    }
}
