/*
 * Fills a stage selector with only the stages of type Collection. Each stage panel is drawn with
 * its collection illustration and one slot per collectible, marked owned or not from the player's
 * inventory. InitStages builds _stages and _defaultStage, UpdateStagePanel draws a panel for a
 * stage, and SetRewardImgOwned switches each slot's on and off graphics.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Pool;
using Drarorel.Multiplayer.Game;

public class StageCollectionSelectorTabMediator : StageSelectorTabMediator
{
    protected override void InitStages()
    {
        // bestAvailable is not changed below, so the default stage becomes the first Collection
        // stage in definition order, or 0 when there is none.
        var bestAvailable = false;
        var foundBestAvailableID = false;
        short bestAvailableID = 0;

        var stages = Pool.Defs.Stages.GetAllItems();
        for (var i = 0; i < stages.Count; i++)
        {
            var stage = stages[i];
            if (stage.Type == StageType.Collection)
            {
                short stageId = stage.ID;

                if (!foundBestAvailableID)
                {
                    bestAvailableID = stageId;
                    foundBestAvailableID = true;
                }
                _stages.Add(stage);
            }
        }

        if (!bestAvailable)
        {
            _defaultStage = bestAvailableID;
        }
    }

    /// <summary>
    /// True only when every id in the collection's Order has a collectible in the inventory. A
    /// missing collection or Order also counts as all collected.
    /// </summary>
    bool HasCollectedAll(Stage s)
    {
        var collection = Pool.Defs.CollectibleCollections.GetItemById(s.RewardCollectionID);

        var collected = true;

        if (collection != null && collection.Order != null)
        {
            for (int j = 0; j < collection.Order.Length; j++)
            {
                bool isOwned = !(Pool.Model.Inv.GetCollectible(collection.Order[j]) == null); ;
                collected = collected && isOwned;
            }
        }

        return collected;
    }

    protected override void UpdateStagePanel(GameObject panel, Stage stage)
    {
        // Panels are renamed per stage; for example, stage 12 gives PanelGameCollection12.
        panel.name = "PanelGameCollection" + stage.ID;
        var collection = Pool.Defs.CollectibleCollections.GetItemById(stage.RewardCollectionID);

        if (collection != null)
        {
            GetChildGameObject(panel, "ImageStage").GetComponent<Image>().sprite =  Pool.Assets.GetSpriteFromCollection("Illustrations/TableStages/" + collection.Key, collection.Key);
        }
        

        // Slot j shows Order[j]. An unknown collection or a missing Order logs an error and leaves
        // the slots as they were.
        if (collection != null && collection.Order != null)
        {
            for (int j = 0; j < collection.Order.Length; j++)
            {
                bool isOwned = !(Pool.Model.Inv.GetCollectible(collection.Order[j]) == null); ;
                SetRewardImgOwned(panel, Pool.Defs.Collectibles.GetItemById(collection.Order[j]), isOwned, j);
            }
        }
        else
        {
            Debug.LogError(string.Format("No collection {0} exists (at stage {1})", stage.RewardCollectionID, stage.ID));
        }
    }

    void SetRewardImgOwned(GameObject stagePanel, Drarorel.Multiplayer.Products.Collectible collectible, bool owned, int index)
    {

        // Slot objects are numbered from 1, so index 0 maps to CollectedItem1.
        var collectableGarphics = GetChildGameObject(stagePanel, "CollectedItem" + (index + 1));
        GetChildGameObject(collectableGarphics, "ImageBackgroundCategoryOn").SetActive(owned);
        GetChildGameObject(collectableGarphics, "ImageBackgroundCategoryOff").SetActive(!owned);

        if (collectible != null)
        {
            // Both images get the same sprite, so ownership only changes which one is visible. An
            // unknown collectible keeps whatever sprites the slot had.
            var sprite = Pool.Assets.GetSpriteFromCollection("Illustrations/CollectibleItems/collectibleatlas01", collectible.Key);
            GetChildGameObject(collectableGarphics, "ImageItemOn").GetComponent<Image>().sprite = sprite;
            GetChildGameObject(collectableGarphics, "ImageItemOff").GetComponent<Image>().sprite = sprite;
        }

        GetChildGameObject(collectableGarphics, "ImageItemOn").SetActive(owned);
        GetChildGameObject(collectableGarphics, "ImageItemOff").SetActive(!owned);

        GetChildGameObject(collectableGarphics, "ImageFrameOn").SetActive(owned);
        GetChildGameObject(collectableGarphics, "ImageFrameOff").SetActive(!owned);

        var onChanceToWin = GetChildGameObject(collectableGarphics, "TextChanceToWinOn");
        onChanceToWin.SetActive(owned);
        var offChanceToWin = GetChildGameObject(collectableGarphics, "TextChanceToWinOff");
        offChanceToWin.SetActive(!owned);

        //Sets the localizable text
        var localizableText = (owned ? onChanceToWin : offChanceToWin).GetComponent<Drarorel.ClientSDK.Localization.LocalizableText>();

        // The text fills token "0" with the item's attractivity, or leaves it empty when the
        // item is unknown.
        var values = new System.Collections.Generic.Dictionary<string, string>() {
            { "0" , collectible != null ? collectible.Attractivity.ToString() : string.Empty}
        };

        // Only the text variant matching the owned state gets the token value.
        localizableText.SetLocalTokenValues(values);


        

        GetChildGameObject(collectableGarphics, "ImageChecked").SetActive(owned);
    }

}
