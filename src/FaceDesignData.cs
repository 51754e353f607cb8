/*
 * Builds the face-design table that the Home screen's tabs read. The constructor makes itself the
 * static instance. It then adds one category with six items for each of face, eye, nose, mouth and
 * skin, and last adds two empty categories for eye colour and eyebrow. The signals carry a
 * category or an item to their listeners.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;

namespace FaceDesign
{
    /// <summary>
    /// One selectable shape. morphIndex is its 0-based place in its step, and the id and icon path
    /// are derived from that index.
    /// </summary>
    public class FaceDesignItem
    {
        public string itemId;
        public string iconPath;
        public DesignFaceStep faceStep;
        public int morphIndex;
        public bool isLock;
        public bool useRvLock;
    }

    // A Home tab; eye colour and eyebrow tabs list make-up assets, so have no items here.
    public class FaceDesignCategory
    {
        public DesignFaceStep faceStep;
        public List<FaceDesignItem> allFaceItems = new List<FaceDesignItem>();
        public Vector2 grideCellSize = new Vector2(150f, 150f);
        public Vector2 grideSpace = new Vector2(20f, 20f);
        public float itemGrideX;
    }

    // The Home screen's face-design table and the signals its buttons use.
    public class FaceDesignData
    {
        public static FaceDesignData instance;

        // Six morph shapes (or skin colours) a step; the last two are unlocked by an ad.
        const int ItemsPerStep = 6;
        static readonly DesignFaceStep[] itemSteps = { DesignFaceStep.Face, DesignFaceStep.Eye, DesignFaceStep.Nose, DesignFaceStep.Mouth, DesignFaceStep.Skin };

        public List<FaceDesignCategory> designFaceCategoryList = new List<FaceDesignCategory>();
        public Signal<FaceDesignCategory> initFaceCategorySignal = new Signal<FaceDesignCategory>();
        public Signal<FaceDesignCategory> curSelectedFaceCategorySignal = new Signal<FaceDesignCategory>();
        public Signal<FaceDesignItem> initFaceItemSignal = new Signal<FaceDesignItem>();

        public FaceDesignData()
        {
            // Every construction replaces the static instance, so instance always points to the
            // table built last.
            instance = this;
            foreach (DesignFaceStep step in itemSteps)
            {
                var category = new FaceDesignCategory { faceStep = step };
                for (int i = 0; i < ItemsPerStep; i++)
                {
                    string id = ItemId(step, i);
                    // For example, Nose at index 4 gets the id nose_5 and the icon path
                    // Home/nose_5, and it starts locked.
                    category.allFaceItems.Add(new FaceDesignItem { itemId = id, iconPath = "Home/" + id, faceStep = step, morphIndex = i, isLock = i >= 4, useRvLock = i >= 4 });
                }
                designFaceCategoryList.Add(category);
            }
            designFaceCategoryList.Add(new FaceDesignCategory { faceStep = DesignFaceStep.Eyecolor });
            designFaceCategoryList.Add(new FaceDesignCategory { faceStep = DesignFaceStep.Eyebrow });
        }

        public static string ItemId(DesignFaceStep pStep, int pIndex)
        {
            // The id is 1-based, so ItemId(Eye, 0) gives eye_1.
            return pStep.ToString().ToLower() + "_" + (pIndex + 1);
        }
    }
}
