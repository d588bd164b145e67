using System.Collections.Generic;
using GalvaRio;
using PanoramaVideoDemo.MediaInteractive.BasicElement;
using PanoramaVideoDemo.Model;
using UnityEngine;
using UnityEngine.UI;

namespace PanoramaVideoDemo.Menu
{
    /// <summary>
    /// Scene menu box (AppFeatureAsset "SceneMenuManager"): one MenuMediaItem card per target scene of
    /// the menu data, filtered, shuffled and limited by MenuUtility.ProcessMenuList. Cards come from
    /// the object pool ("MenuCard") and go back to it; their buttons are named "Card" + scene id + "_" + name.
    /// </summary>
    public class SceneMenuManager : BaseBoxUIView
    {
        [Header("SceneMenuManager")]
        [SerializeField] private Transform cardParent = null;

        private readonly List<MenuMediaItem> cards = new List<MenuMediaItem>();

        public void ShowMenu(SceneMenuDataModel menuData)
        {
            ReleaseCards();

            List<MenuElementItemDataModel> items = new List<MenuElementItemDataModel>(menuData.richMenuArray);
            if (items.Count == 0)
            {
                foreach (int sceneId in menuData.menuArray)
                    items.Add(new MenuElementItemDataModel(sceneId, string.Empty));
            }
            MenuUtility.ProcessMenuList(ref items, menuData);

            foreach (MenuElementItemDataModel item in items)
            {
                SceneDataModel sceneData = DataContainer.instance.sceneDataManager.GetSceneData(item.targetSceneEntry.targetSceneId);
                if (!MenuUtility.IsMenuItemAvailable(sceneData))
                    continue;
                if (string.IsNullOrEmpty(item.title))
                    item.title = sceneData.name;

                MenuMediaItem card = ObjectPoolSystem.RetrieveFromPooling<MenuMediaItem>(AppConstant.OBJECT_KEY_MENU_ITEM, cardParent, Vector3.zero);
                if (card == null)
                    card = AppFeatureAsset.CreateObjectInstance<MenuMediaItem>(AppConstant.OBJECT_KEY_MENU_ITEM, cardParent, cardParent.position);

                int startTime = item.targetSceneEntry.targetSceneStartTimeMs;
                card.SetView(item, sceneData, (sceneId, streaming) =>
                    NavigationManager.StartLoadScene(sceneId, streaming, startTime, true, true, menuData.endSceneCommandOverride));
                card.InitializeStatus();
                foreach (Button button in card.GetComponentsInChildren<Button>(true))
                    button.name = "Card" + sceneData.id + "_" + button.name.Substring(button.name.IndexOf('_') + 1);
                cards.Add(card);
            }
        }

        /// <summary>
        /// Returns the cards to the pool; a card deleted offline has pooled itself already.
        /// </summary>
        public void ReleaseCards()
        {
            foreach (MenuMediaItem card in cards)
            {
                if (card != null && card.gameObject.activeSelf)
                    ObjectPoolSystem.AddToPooling(AppConstant.OBJECT_KEY_MENU_ITEM, card.gameObject);
            }
            cards.Clear();
        }
    }
}
