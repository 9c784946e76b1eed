/*
 * Key for ParameterCollection's name and group lists, built from a definition's name and group
 * type id. Equals compares hash codes, and the hash is that of "Name:Group", or of the name alone
 * when the group is null.
 */
using Autodesk.Revit.DB;

namespace SyvoVex.Services.Parameters
{
    public class ParameterIndex
    {
        public string Name { get; set; }
        public ForgeTypeId Group { get; set; }

        public ParameterIndex(Definition defintion)
        {
            Name = defintion.Name;
            Group = defintion.GetGroupTypeId();
        }

        public override bool Equals(object obj)
        {
            if (obj is ParameterIndex index)
            {
                return GetHashCode() == index.GetHashCode();
            }
            return false;
        }

        public override int GetHashCode()
        {
            if (Group == null)
            {
                return Name.GetHashCode();
            }
            return $"{Name}:{Group.ToString()}".GetHashCode();
        }
    }

}
