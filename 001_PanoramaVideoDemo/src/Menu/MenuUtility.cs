/*
 * Helpers for building scene menus: one decides whether a scene may appear given the offline mode,
 * and the other trims, shuffles and caps a menu list according to the menu settings.
 */
using GalvaRio;
using PanoramaVideoDemo.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PanoramaVideoDemo.Menu
{
    public static class MenuUtility
    {
        /// <summary>
        /// Null is never available. A scene that is downloaded and playable is always available;
        /// any other scene is available only when online.
        /// </summary>
        public static bool IsMenuItemAvailable(SceneDataModel sdm)
        {
            if (sdm == null) return false;
            if(DataContainer.instance.sceneDataManager.IsScenePlayable(sdm) && sdm.userDownloaded)
            {
                return true;
            }
            
            if (DataContainer.instance.offlineMode) return false;
            else return true;
        }

        /// <summary>
        /// Takes the list by ref because the cap step replaces it with a new list. The rich menu
        /// array is used when it has entries; otherwise the plain menu array is used.
        /// </summary>
        public static void ProcessMenuList<T>(ref List<T> menuItemDataList, SceneMenuDataModel menuDataModel)
        {
            // With both arrays empty, no hiding, shuffling or capping takes place.
            if (menuDataModel.richMenuArray.Length <= 0 && menuDataModel.menuArray.Length <= 0) return;

            bool richMenu = menuDataModel.richMenuArray.Length > 0;
            int iterCount = 0;
            if (richMenu) iterCount = menuDataModel.richMenuArray.Length;
            else iterCount = menuDataModel.menuArray.Length;

            Debug.LogFormat("MenuUtility.SortMenuItem(): start sorting menu list. menu entry at this point: {0}", menuItemDataList.EnumerableToString(false));
            //hide played.
            if (menuDataModel.menuHideWatched)
            {
                // Goes backwards so that RemoveAt does not shift the entries still to be visited.
                // It assumes that index i in the list matches index i in the chosen menu array,
                // and skips indexes past the list's end.
                for(int i = iterCount - 1; i >= 0; i--)
                {
                    SceneDataModel sceneDataModel = DataContainer.instance.sceneDataManager.GetSceneData(richMenu ? menuDataModel.richMenuArray[i].targetSceneEntry.targetSceneId : menuDataModel.menuArray[i], false);
                    if (sceneDataModel == null) continue;

                    if(sceneDataModel.watchCount > 0 && i < menuItemDataList.Count)
                    {
                        menuItemDataList.RemoveAt(i);
                    }
                }
                Debug.LogFormat("MenuUtility.SortMenuItem(): hide watched scene enabled. menu entry remains:{0}", menuItemDataList.EnumerableToString(false));
            }
                
            //Randomize
            if (menuDataModel.isMenuRandom && menuItemDataList.Count > 1)
            {
                Debug.Log("MenuUtility.SortMenuItem(): randomize menu enabled.");
                //shuffle menu list.
                GalvaRioUtility.RandomizeList(menuItemDataList);
            }

            //limit count.
            if (menuDataModel.menuMaxEntry > 0 && menuItemDataList.Count > menuDataModel.menuMaxEntry)
            {
                menuItemDataList = menuItemDataList.GetRange(0, menuDataModel.menuMaxEntry);
                Debug.LogFormat("MenuUtility.SortMenuItem(): menu limit count enabled. menu entry remains:{0}", menuItemDataList.EnumerableToString(false));
            }
        }
    }
}
