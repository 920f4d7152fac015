/*
 * Tracks customization set progress from inventory changes. A horse or rider item in a set can be
 * added for the first time, with quantity 1, while its set is not yet complete. Then the service
 * counts how many of the set's items are owned: owning all of them records the set as complete,
 * and owning exactly one fires setStarted. Removing such an item fires setDeleted when no item of
 * its set remains. The add handler also runs this removal check on the added item.
 */
using Ownion.Service;
using Prisaro.Model;
using Prisaro.Event;
using Ownion.Event;
using UnityEngine;

namespace Prisaro.Service
{
	public class CompleteSetsService : AbstractService
    {
        private InventoryModel _inventoryModel;
        private Prisaro.Model.Customization.CustomizationModel _customizationModel;

        public CompleteSetsService()
        {
        }

        public override void Start()
        {
            _inventoryModel = GetModel<InventoryModel>();
            _customizationModel = GetModel<Prisaro.Model.Customization.CustomizationModel>();
            _inventoryModel.itemAdded.Bind(ItemAddedHandler);
            _inventoryModel.itemRemoved.Bind(ItemRemovedHandler);

            ChangeUpdateMode(ServiceUpdateMode.MONITORING);
        }

        private void ItemAddedHandler(Fentanor.Type.Tuple<uint, Prisaro.Type.Enum.SourceType> itemTuple)
        {
            // Don't show "Starting set" notification when we add existing set items (SET_ITEM from Inventory Response)
            if (itemTuple.v1 != Type.Enum.SourceType.SET_ITEM)
            {
                Type.Item item = _inventoryModel.GetItemById(itemTuple.v0);
                int itemQuantity = _inventoryModel.GetItemQuantity(itemTuple.v0);

                // A setId of -1 means the item belongs to no set.
                if (item.setId != -1)
                {
                    // Only horse and rider items take part in set tracking; items of other
                    // categories are ignored.
                    if (item.mainCategory == Type.Enum.ItemMainCategoryType.HORSE_ITEM || item.mainCategory == Type.Enum.ItemMainCategoryType.RIDER_ITEM)
                    {
                        // Requiring a quantity of 1 limits the count to the first copy, so adding
                        // duplicates of an owned item does not recount the set.
                        if (!_inventoryModel.completeSets.Contains(item.setId) && itemQuantity == 1)
                        {
                            Type.Customization.CustomizationSet customizationSet = _customizationModel.customizationSets[item.setId];

                            int setItemsInInventory = 0;

                            // An item counts as owned when its quantity is above zero, however
                            // many copies are held.
                            for (int i = 0; i < customizationSet.itemIds.Count; i++)
                            {
                                if (_inventoryModel.GetItemQuantity(customizationSet.itemIds[i]) > 0)
                                    setItemsInInventory++;
                            }

                            // For a three-item set, owning 3 marks it complete, owning 1 (the item
                            // just added) fires setStarted, and owning 2 does neither.
                            if (setItemsInInventory == customizationSet.itemIds.Count)
                                _inventoryModel.AddCompleteSet(item.setId);
                            else if (setItemsInInventory == 1)
                                _inventoryModel.setStarted.Execute(item.setId);

                            // The removal check receives the item's uniqueId; it fires setDeleted
                            // only if no item of the set has a positive quantity.
                            ItemRemovedHandler(item.uniqueId);
                        }
                    }
                }
            }

        }

        private void ItemRemovedHandler(uint id)
        {
            Type.Item item = _inventoryModel.GetItemById(id);
            bool setExistInInventory = false;

            if (item.setId != -1)
            {
                if (item.mainCategory == Type.Enum.ItemMainCategoryType.HORSE_ITEM || item.mainCategory == Type.Enum.ItemMainCategoryType.RIDER_ITEM)
                {
                    Type.Customization.CustomizationSet customizationSet = _customizationModel.customizationSets[item.setId];

                    for (int i = 0; i < customizationSet.itemIds.Count; i++)
                    {
                        // The loop stops at the first owned item, because one owned item is enough
                        // to keep the set.
                        if (_inventoryModel.GetItemQuantity(customizationSet.itemIds[i]) > 0)
                        {
                            setExistInInventory = true;
                            break;
                        }
                    }

                    // If no set items is present on the set is deleted
                    if (!setExistInInventory)
                        _inventoryModel.setDeleted.Execute(item.setId);
                }
            }
        }

        public override void Update()
        {
        }

        public override void Stop()
        {
        }
    }
}
