// The avatar parts as their prefab files would hold them: each base part (hair and face under
// ResourcesAB/BaseAvatar, upper and lower body under ResourcesAB/Equipment) a skinned mesh with its
// material, which the character stage combines into one model (hair the first material, skin the rest).
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public static readonly string[] FemaleHair = { "100101", "100102", "100103" };
        public static readonly string[] FemaleHead = { "100201", "100202" };
        public static readonly string[] FemaleBodyUpper = { "100301" };
        public static readonly string[] FemaleBodyLower = { "100401" };
        public static readonly string[] MaleHair = { "110101", "110102", "110103" };
        public static readonly string[] MaleHead = { "110201", "110202" };
        public static readonly string[] MaleBodyUpper = { "110301" };
        public static readonly string[] MaleBodyLower = { "110401" };

        private static void RegisterAvatarParts()
        {
            foreach (string[] parts in new[] { FemaleHair, FemaleHead, MaleHair, MaleHead })
            {
                foreach (string id in parts)
                {
                    Resources.AddPrefab("ResourcesAB/BaseAvatar/" + id, AvatarPart);
                }
            }
            foreach (string[] parts in new[] { FemaleBodyUpper, FemaleBodyLower, MaleBodyUpper, MaleBodyLower })
            {
                foreach (string id in parts)
                {
                    Resources.AddPrefab("ResourcesAB/Equipment/" + id, AvatarPart);
                }
            }
        }

        private static void AvatarPart(GameObject root)
        {
            Child(root, "Mesh").AddComponent<SkinnedMeshRenderer>().materials = new[] { new Material(Shader.Find("Avatar")) };
        }
    }
}
