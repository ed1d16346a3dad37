using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace OBDATEC
{
    /// <summary>
    /// Puts an avatar together: a copy of the skeleton with one skinned mesh that carries the
    /// materials of every body part, all on the given shader.
    /// </summary>
    public static class WBSkinMeshCombine
    {
        /// <param name="bones">The skeleton to copy.</param>
        /// <param name="parts">The body parts; null entries are skipped.</param>
        /// <param name="owner">The behaviour running the combine.</param>
        /// <param name="isWaitEachPart">True to take one frame per part.</param>
        /// <param name="shaderName">The shader every combined material uses (none given: the characters' AvatarManager.CommonShaderName).</param>
        /// <param name="callback">Gets the finished avatar.</param>
        public static IEnumerator SkinMeshCombineToGameObject(GameObject bones, GameObject[] parts, MonoBehaviour owner, bool isWaitEachPart, string shaderName, Action<GameObject> callback)
        {
            GameObject result = (GameObject)Object.Instantiate(bones);
            Shader shader = Shader.Find(shaderName ?? AvatarManager.CommonShaderName);
            List<Material> materials = new List<Material>();
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] == null)
                    continue;
                foreach (SkinnedMeshRenderer renderer in parts[i].GetComponentsInChildren<SkinnedMeshRenderer>(true))
                {
                    foreach (Material material in renderer.materials)
                    {
                        Material combinedMaterial = new Material(material);
                        combinedMaterial.shader = shader;
                        materials.Add(combinedMaterial);
                    }
                }
                if (isWaitEachPart)
                    yield return null;
            }

            SkinnedMeshRenderer combined = result.GetComponentInChildren<SkinnedMeshRenderer>();
            if (combined == null)
                combined = result.AddComponent<SkinnedMeshRenderer>();
            combined.sharedMesh = new Mesh();
            combined.materials = materials.ToArray();

            if (callback != null)
                callback(result);
        }
    }
}
