/*
 * On Awake, clones each template material and keeps the clones alive across scene loads. It then
 * repoints every material reference in this hierarchy from a template to its clone, including
 * references on inactive children, and covers mesh renderers, colour setters, icon setters, mask
 * setters, drag targets, SigilUI2Config and SigilAtlasRenderer. All of these components then read
 * and write one shared copy per template, and their edits do not touch the template assets. This
 * only works if it runs before the others use their materials.
 */
using UnityEngine;
using System.Collections.Generic;

public class SigilCreatorMaterialCopier : MonoBehaviour
{
    public Material[] MaterialTemplates = new Material[] { };

    private void Awake()
    {
        // The dictionary is keyed by template, so each template may appear only once in
        // MaterialTemplates; a repeat makes Add throw.
        var matCache = new Dictionary<Material, Material>();
        Material tmpMat = null;
        for(var index = 0; index < MaterialTemplates.Length; ++index)
        {
            tmpMat = (Material)Instantiate(MaterialTemplates[index]);
			DontDestroyOnLoad (tmpMat);
            matCache.Add(MaterialTemplates[index], tmpMat);
        }
        // Passing true includes inactive children, so screens that are hidden now still get the
        // clones.
        var meshRenderers = GetComponentsInChildren<MeshRenderer>(true);
		var setMarketMatComps = GetComponentsInChildren<SetColorByDraggableUIIndex>(true);
		var setIconOnMat = GetComponentsInChildren<SetSigilIconBySpriteUI>(true);
		var setMatMask = GetComponentsInChildren<SetSigilMaterialMaskByUI>(true);
        var setDragMat = GetComponentsInChildren<SetDragSigilIconTarget>(true);
		var sigilConfigers = GetComponentsInChildren<Belvevik.Kotr.Sigil.SigilUI2Config>(true);
		var sigilAtlases = GetComponentsInChildren<Belvevik.Kotr.Services.SigilAtlasRenderer>(true);

        // MeshRenderers Setup
        for (var index = 0; index < meshRenderers.Length; ++index)
            foreach (var kvp in matCache)
            {
                // Reading Renderer.material gives the renderer its own instance, named after the
                // source material with " (Instance)" appended. Comparing against that name finds
                // which template it came from; a renderer with no match keeps its own instance.
                string name = kvp.Key.name + " (Instance)";
                if (meshRenderers[index].material.name == name)
                {
                    meshRenderers[index].material = kvp.Value;
                    // The search stops at the first matching template.
                    break;
                }
            }

        // Set Color By UI
        for (var index = 0; index < setMarketMatComps.Length; ++index)
            if (matCache.ContainsKey(setMarketMatComps[index].TargetMaterial)) { setMarketMatComps[index].TargetMaterial = matCache[setMarketMatComps[index].TargetMaterial]; }

        // Set Icon On Mat
        for (var index = 0; index < setIconOnMat.Length; ++index)
            if (matCache.ContainsKey(setIconOnMat[index].TargetMaterial)) { setIconOnMat[index].TargetMaterial = matCache[setIconOnMat[index].TargetMaterial]; }

        // Set Materials From Draggable UI
        for (var index = 0; index < setMatMask.Length; ++index)
            for (var j = 0; j < setMatMask[index].TargetMaterials.Count; ++j)
                if (matCache.ContainsKey(setMatMask[index].TargetMaterials[j])) { setMatMask[index].TargetMaterials[j] = matCache[setMatMask[index].TargetMaterials[j]]; }

        // Set Drag Mat
        for (var i = 0; i < setDragMat.Length; ++i)
            for (var j = 0; j < setDragMat[i].Index2Material.Count; ++j)
                if (matCache.ContainsKey(setDragMat[i].Index2Material[j])) { setDragMat[i].Index2Material[j] = matCache[setDragMat[i].Index2Material[j]]; }

        // The editor's layer materials are swapped as well, so GetConfig and SetUIByConfig work on
        // the same clones that the icon and mask setters write into.
        for (var i = 0; i < sigilConfigers.Length; ++i)
        {
            sigilConfigers[i].Icon1 = matCache.ContainsKey(sigilConfigers[i].Icon1) ? matCache[sigilConfigers[i].Icon1] : sigilConfigers[i].Icon1;
            sigilConfigers[i].Icon2 = matCache.ContainsKey(sigilConfigers[i].Icon2) ? matCache[sigilConfigers[i].Icon2] : sigilConfigers[i].Icon2;
            sigilConfigers[i].Icon3 = matCache.ContainsKey(sigilConfigers[i].Icon3) ? matCache[sigilConfigers[i].Icon3] : sigilConfigers[i].Icon3;

            sigilConfigers[i].Pattern1 = matCache.ContainsKey(sigilConfigers[i].Pattern1) ? matCache[sigilConfigers[i].Pattern1] : sigilConfigers[i].Pattern1;
            sigilConfigers[i].Pattern2 = matCache.ContainsKey(sigilConfigers[i].Pattern2) ? matCache[sigilConfigers[i].Pattern2] : sigilConfigers[i].Pattern2;

            sigilConfigers[i].Shape = matCache.ContainsKey(sigilConfigers[i].Shape) ? matCache[sigilConfigers[i].Shape] : sigilConfigers[i].Shape;

            sigilConfigers[i].Mat = matCache.ContainsKey(sigilConfigers[i].Mat) ? matCache[sigilConfigers[i].Mat] : sigilConfigers[i].Mat;
        }

        // Atlas renderers get the same clones, so what they render matches the editor's materials.
        for (var i = 0; i < sigilAtlases.Length; ++i)
        {
            sigilAtlases[i].MatShadow = matCache.ContainsKey(sigilAtlases[i].MatShadow) ? matCache[sigilAtlases[i].MatShadow] : sigilAtlases[i].MatShadow;
            sigilAtlases[i].MatIcon1 = matCache.ContainsKey(sigilAtlases[i].MatIcon1) ? matCache[sigilAtlases[i].MatIcon1] : sigilAtlases[i].MatIcon1;
            sigilAtlases[i].MatIcon2 = matCache.ContainsKey(sigilAtlases[i].MatIcon2) ? matCache[sigilAtlases[i].MatIcon2] : sigilAtlases[i].MatIcon2;
            sigilAtlases[i].MatIcon3 = matCache.ContainsKey(sigilAtlases[i].MatIcon3) ? matCache[sigilAtlases[i].MatIcon3] : sigilAtlases[i].MatIcon3;

            sigilAtlases[i].MatPattern1 = matCache.ContainsKey(sigilAtlases[i].MatPattern1) ? matCache[sigilAtlases[i].MatPattern1] : sigilAtlases[i].MatPattern1;
            sigilAtlases[i].MatPattern2 = matCache.ContainsKey(sigilAtlases[i].MatPattern2) ? matCache[sigilAtlases[i].MatPattern2] : sigilAtlases[i].MatPattern2;

            sigilAtlases[i].MatShape = matCache.ContainsKey(sigilAtlases[i].MatShape) ? matCache[sigilAtlases[i].MatShape] : sigilAtlases[i].MatShape;

            sigilAtlases[i].MatMat = matCache.ContainsKey(sigilAtlases[i].MatMat) ? matCache[sigilAtlases[i].MatMat] : sigilAtlases[i].MatMat;
        }

    }



}
