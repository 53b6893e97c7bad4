using UnityEngine;

namespace Utilities
{
    public static class FindChild
    {
        /// <summary>
        /// The first descendant at any depth with that name (depth first), or null when none.
        /// </summary>
        public static Transform Recursive(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                if (child.name == name)
                    return child;
                Transform found = Recursive(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
