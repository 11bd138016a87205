/*
 * Static helpers for Unity scenes, sprites, textures, rects, colours and GameObjects. Most methods
 * are marked Obsolete and forward their arguments unchanged to an extension method, to Unity's own
 * GameObject API, or to UnityGuiUtils, keeping old static call sites compiling. A few have logic
 * of their own: FindRootGameObjects, MoveRelRectToNewOrigin, the list-filling GetChildrenByName
 * overload and TransformCharInfoToStandardPos.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Our
{
    public static class UnityUtils
    {
#region Consts
        
        private const string TAG = "UnityUtils: ";

#endregion
#region Public methods

        /// <summary>
        /// Walks each found GameObject up through its parents to the top Transform and collects
        /// that root's GameObject. FindObjectsOfType returns only active objects, so a root whose
        /// whole hierarchy is inactive is not found. The cost is one parent walk for each object in
        /// the scene.
        /// </summary>
        public static List<GameObject> FindRootGameObjects()
        {
            var rootGameObjects = new List<GameObject>();

            foreach (var gameObject in GameObject.FindObjectsOfType<GameObject>())
            {
                var parent = gameObject.transform;
                while (parent.parent != null)
                {
                    parent = parent.parent;
                }
                rootGameObjects.AddWithoutDuplicate(parent.gameObject);
            }

            return rootGameObjects;
        }
        [Obsolete("Use extension method GetComponentInChildren() instead!")]
            public static T GetComponentInChildren<T>(GameObject gameObject, bool includeInactive) where T : Component
            {
                return gameObject.GetComponentInChildren<T>(includeInactive);
            }

#endregion
#region Texture coordinates

        /// <summary>
        /// The texture-coordinate wrappers in this region forward to CalcTexCoords,
        /// CalcPixelsToUnits, CalcRelativePivot and CalcRectFromTexCoords on the sprite or texture.
        /// Each returns that call's result unchanged.
        /// </summary>
        [Obsolete("Use extension method CalcTexCoords() instead!")]
            public static Rect GetSpriteTexCoords(Sprite sprite)
            {
                return sprite.CalcTexCoords();
            }

        [Obsolete("Use extension method CalcTexCoords() instead!")]
            public static Rect GetTexCoords(Rect textureRect, Texture texture)
            {
                return texture.CalcTexCoords(textureRect);
            }

        [Obsolete("Use extension method CalcPixelsToUnits() instead!")]
            public static float GetSpritePixelsToUnits(Sprite sprite)
            {
                return sprite.CalcPixelsToUnits();
            }

        [Obsolete("Use extension method CalcRelativePivot() instead!")]
            public static Vector2 GetSpriteRelativePivot(Sprite sprite)
            {
                return sprite.CalcRelativePivot();    
            }

        /// <summary>
        /// Maps a rect given in units of newOrigin's size into newOrigin's space. Position and size
        /// are scaled by newOrigin's width and height, then the position is offset by newOrigin's x
        /// and y. Example: (0.5, 0.5, 0.5, 0.5) inside (10, 20, 100, 200) gives x = 0.5*100+10 =
        /// 60, y = 0.5*200+20 = 120, width 50, height 100.
        /// </summary>
        [Obsolete("Make better named method!")]
            public static Rect MoveRelRectToNewOrigin(Rect originalRect, Rect newOrigin)
            {
                // Rect is a struct, so originalRect is a copy, and the caller's rect is left
                // unchanged.
                originalRect.width *= newOrigin.width;
                originalRect.height *= newOrigin.height;
                originalRect.x *= newOrigin.width;
                originalRect.y *= newOrigin.height;
                originalRect.x += newOrigin.x;
                originalRect.y += newOrigin.y;
                return originalRect;
            }

        [Obsolete("Use extension method CalcRectFromTexCoords() instead!")]
            public static Rect CalculateTexRectFromTexCoords(Rect texCoords, Texture2D texture)
            {
                return texture.CalcRectFromTexCoords(texCoords);
            }

        [Obsolete("Use extension method CalcTexCoords() instead!")]
            public static Rect CalculateTexCoordsFromTexRect(Rect texRect, Texture2D texture)
            {
                return texture.CalcTexCoords(texRect);
            }

#endregion
#region Anchor

        /// <summary>
        /// toOrigin is passed straight through to GetRelativeAnchor and ApplyAnchor. Any meaning it
        /// has comes from those extensions.
        /// </summary>
        [Obsolete("Use extension method GetRelativeAnchor() instead!")]
            public static Vector2 GetAnchorSizeFactors(TextAnchor anchor, bool toOrigin)
            {
                return anchor.GetRelativeAnchor(toOrigin);
            }

        [Obsolete("Use extension method ApplyAnchor() instead!")]
            public static Rect ApplyAnchor(Rect position, TextAnchor anchor, bool toOrigin)
            {
                return position.ApplyAnchor(anchor, toOrigin);
            }

#endregion
#region Coliders

        /// <summary>
        /// Point-in-rect test forwarded to the Vector2 extension IsIn.
        /// </summary>
        [Obsolete("Use extension method IsIn() instead!")]
        public static bool IsIn(Vector2 pos, Rect area)
        {
            return pos.IsIn(area);
        }

#endregion
#region Unity GUI

        /// <summary>
        /// Both DrawSprite overloads pass their sprite and optional size to UnityGuiUtils
        /// unchanged.
        /// </summary>
        [Obsolete("Use UnityGuiUtils.DrawSprite() instead!")]
            public static void DrawSprite(Sprite sprite)
            {
                UnityGuiUtils.DrawSprite(sprite);
            }
        [Obsolete("Use UnityGuiUtils.DrawSprite() instead!")]
            public static void DrawSprite(Sprite sprite, float width, float height)
            {
                UnityGuiUtils.DrawSprite(sprite, width, height);
            }

        /// <summary>
        /// The DrawSubTexture overloads differ only in taking width and height or a whole Rect.
        /// Both are forwarded to the matching UnityGuiUtils overload together with texCoords and
        /// fixAspectRatio.
        /// </summary>
        [Obsolete("Use UnityGuiUtils.DrawSubTexture() instead!")]
            public static void DrawSubTexture(Texture2D texture, float width, float height, Rect texCoords, bool fixAspectRatio)
            {
                UnityGuiUtils.DrawSubTexture(texture, width, height, texCoords, fixAspectRatio);
            }
        [Obsolete("Use UnityGuiUtils.DrawSubTexture() instead!")]
            public static void DrawSubTexture(Texture2D texture, Rect rect, Rect texCoords, bool fixAspectRatio)
            {
                UnityGuiUtils.DrawSubTexture(texture, rect, texCoords, fixAspectRatio);
            }

#endregion
#region Unity component

        /// <summary>
        /// Returns whatever GetOrAddComponent yields for the GameObject.
        /// </summary>
        [Obsolete("Use extension method GetOrAddComponent() instead!")]
        public static T AddComponentIfMissing<T>(GameObject gameObject) where T : Component
        {
            return gameObject.GetOrAddComponent<T>();
        }

        /// <summary>
        /// Looks up by GameObject name under parent through FindGameObjectGetComponent.
        /// </summary>
        [Obsolete("Use extension method FindGameObjectGetComponent() instead!")]
        public static T FindComponentByName<T>(GameObject parent, string gameObjectName) where T : Component
        {
            return parent.FindGameObjectGetComponent<T>(gameObjectName);
        }

        /// <summary>
        /// field is passed by ref, so the extension can store the component it finds into the
        /// caller's variable as well as return it.
        /// </summary>
        [Obsolete("Use extension method FindComponentInChildrenIfNull() instead!")]
            public static T StoreComponentIfNull<T>(ref T field, GameObject parent, string gameObjectName) where T : Component
            {
                return parent.FindComponentInChildrenIfNull(ref field, gameObjectName);
            }

        /// <summary>
        /// The bool result is passed back unchanged from SetPersistent. The second overload also
        /// forwards logIfExists.
        /// </summary>
        [Obsolete("Use extension method SetPersistent() instead!")]
            public static bool SetComponentPersistent(Component component)
            {
                return component.SetPersistent();
            }

        [Obsolete("Use extension method SetPersistent() instead!")]
            public static bool SetComponentPersistent(Component component, bool logIfExists)
            {
                return component.SetPersistent(logIfExists);
            }

        /// <summary>
        /// scaleUp is forwarded with both rects to the Rect extension FixAspectRatio.
        /// </summary>
        [Obsolete("Use extension method FixAspectRatio() instead!")]
            public static Rect FixAspectRatio(Rect fixRect, Rect refRect, bool scaleUp)
            {
                return fixRect.FixAspectRatio(refRect, scaleUp);
            }

#endregion
#region Editors

        /// <summary>
        /// Returns the string produced by UnityGuiUtils.DrawSearchBar from the current search text.
        /// </summary>
        [Obsolete("Use UnityGuiUtils.DrawSearchBar() instead!")]
            public static string CreateSearchBar(string searchString)
            {
                return UnityGuiUtils.DrawSearchBar(searchString);
            }

#endregion
#region Color

        /// <summary>
        /// Readability check forwarded to the Texture2D extension IsReadable.
        /// </summary>
        [Obsolete("Use extension method IsReadable() instead!")]
            public static bool IsTextureReadable(Texture2D texture)
            {
                return texture.IsReadable();
            }
        /// <summary>
        /// The MakeColorFromAlpha overloads take either a texture or a Color array, and one colour
        /// or a min/max pair with storeOrigAlpha. Each forwards to the extension with the same
        /// signature shape.
        /// </summary>
        [Obsolete("Use extension method MakeColorFromAlpha() instead!")]
            public static Texture2D MakeColorFromAlpha(Texture2D texture, Color color)
            {
                return texture.MakeColorFromAlpha(color);
            }
        [Obsolete("Use extension method MakeColorFromAlpha() instead!")]
            public static Texture2D MakeColorFromAlpha(Texture2D texture, Color colAlphaMin, Color colAlphaMax, bool storeOrigAlpha)
            {
                return texture.MakeColorFromAlpha(colAlphaMin, colAlphaMax, storeOrigAlpha);
            }
        [Obsolete("Use extension method MakeColorFromAlpha() instead!")]
            public static Color[] MakeColorFromAlpha(Color[] colors, Color color)
            {
                return colors.MakeColorFromAlpha(color);
            }
        [Obsolete("Use extension method MakeColorFromAlpha() instead!")]
            public static Color[] MakeColorFromAlpha(Color[] colors, Color colAlphaMin, Color colAlphaMax, bool storeOrigAlpha)
            {
                return colors.MakeColorFromAlpha(colAlphaMin, colAlphaMax, storeOrigAlpha);
            }

#endregion
#region Rect Additional

        /// <summary>
        /// IsRectEmpty and MakeSizePosizitive forward to the Rect extensions IsEmpty and
        /// MakeSizePozitive.
        /// </summary>
        [Obsolete("Use extension method IsEmpty() instead!")]
            public static bool IsRectEmpty(Rect rect)
            {
                return rect.IsEmpty();
            }
        [Obsolete("Use extension method MakeSizePozitive() instead!")]
            public static Rect MakeSizePosizitive(Rect rect)
            {
                return rect.MakeSizePozitive();
            }

#endregion
#region CharacterInfo

        /// <summary>
        /// Glyph extraction is forwarded to ExtractGlyph on the CharacterInfo, with the font
        /// texture passed in.
        /// </summary>
        [Obsolete("Use extension method ExtractGlyph() instead!")]
            public static Texture2D SplitGlyph(CharacterInfo charInfo, Texture2D texture)
            {
                return charInfo.ExtractGlyph(texture);
            }

        /// <summary>
        /// CharacterInfo is a struct, so the copy is changed and returned while charInfo stays
        /// untouched. Only the flipped flag is cleared, and no other field is adjusted.
        /// </summary>
        [Obsolete("Actually implement this method or remove it!")]
            public static CharacterInfo TransformCharInfoToStandardPos(CharacterInfo charInfo)
            {
                CharacterInfo standardCharInfo = charInfo;

                standardCharInfo.flipped = false;

                return standardCharInfo;
            }

#endregion
#region Array

        /// <summary>
        /// Array wrappers pass width and height through with the Color array. FlipX and FlipY
        /// return void, while Rotate returns a Color array, with right passed through.
        /// </summary>
        [Obsolete("Use extension method FlipX() instead!")]
            public static void FlipX(Color[] color, int width, int height)
            {
                color.FlipX(width, height);
            }
        [Obsolete("Use extension method FlipY() instead!")]
            public static void FlipY(Color[] color, int width, int height)
            {
                color.FlipY(width, height);
            }
        [Obsolete("Use extension method Rotate() instead!")]
            public static Color[] Rotate(bool right, Color[] color, int width, int height)
            {
                return color.Rotate(right, width, height);
            }

#endregion
#region Component Additional

        /// <summary>
        /// Both name-list wrappers return the string array built by the matching extension on the
        /// given array.
        /// </summary>
        [Obsolete("Use extension method GetNameList() instead!")]
            public static string[] GetNameList<T>(T[] componentList) where T : Component
            {
                return componentList.GetNameList();
            }

        [Obsolete("Use extension method GetTypeNameList() instead!")]
            public static string[] GetTypeNameList<T>(T[] objectList) where T : class
            {
                return objectList.GetTypeNameList();
            }

#endregion
#region GameObject Additional

        /// <summary>
        /// Forwards hideFlags to the GameObject extension SetHideFlagsRecursively.
        /// </summary>
        [Obsolete("Use extension method SetHideFlagsRecursively() instead!")]
            public static void SetHideFlagsRecursively(GameObject gameObject, HideFlags hideFlags)
            {
                gameObject.SetHideFlagsRecursively(hideFlags);
            }

        /// <summary>
        /// Both GetChildByName overloads forward to FindGameObject. The second also passes
        /// includeParent.
        /// </summary>
        [Obsolete("Use extension method FindGameObject() instead!")]
            public static GameObject GetChildByName(GameObject parent, string name)
            {
                return parent.FindGameObject(name);
            }

        [Obsolete("Use extension method FindGameObject() instead!")]
            public static GameObject GetChildByName(GameObject parent, string name, bool includeParent)
            {
                return parent.FindGameObject(name, includeParent);
            }

        [Obsolete("Use extension method FindAllGameObjects() instead!")]
            public static List<GameObject> GetChildrenByName(GameObject parent, string name, bool includeParent)
            {
                return parent.FindAllGameObjects(name, includeParent);
            }

        /// <summary>
        /// Appends the matches to children, creating a new list when children is null, so matches
        /// from several parents can be gathered into one list. The returned list is the one that
        /// was filled.
        /// </summary>
        [Obsolete("Use extension method FindAllGameObjects() instead!")]
            public static List<GameObject> GetChildrenByName(GameObject parent, string name, bool includeParent, List<GameObject> children)
            {
                if (children == null)
                {
                    children = new List<GameObject>();
                }

                children.AddRange(parent.FindAllGameObjects(name, includeParent));
                return children;
            }

#endregion

        #region Transform additional

        /// <summary>
        /// Returns the Vector2 array built by the Transform extension GetWayPointsFromPath.
        /// </summary>
        [Obsolete("Use extension method GetWayPointsFromPath() instead!")]
        public static Vector2[] GetWayPointsFromPath(Transform path)
        {
            return path.GetWayPointsFromPath();
        }

        #endregion
    }
}
