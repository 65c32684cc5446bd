// Stand-in for the Hierarchy Folders editor asset (Sisus.HierarchyFolders): the marker component of
// an object that only groups others in the hierarchy.
using UnityEngine;

namespace Sisus.HierarchyFolders
{
    public class HierarchyFolder : MonoBehaviour
    {
    }
}
