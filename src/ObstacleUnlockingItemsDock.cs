/*
 * Keeps a dock of UI slots, one per collected item type, in step with the player's inventory by
 * listening to static EventManager events. Collecting an item creates a slot or raises its count,
 * and flies the item's image into it. Using an item or gem key flies the image out to a target and
 * fires a follow-up event when the flight ends. For the last item of a type, the slot is also
 * removed and the remaining slots slide into place. The name-to-slot dictionary and the ordered
 * name list are the shared state and must change together, because relocation walks the list and
 * looks each name up in the dictionary. Save and load copy slot names and gem blocker keys to and
 * from the player's saved level data, and tutorial arrows are attached to new slots after a delay
 * and cleared when a tutorial window closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ObstacleUnlockingItemsDock : MonoBehaviour
{
    /// <summary>
    /// Scale an item image has while resting in its slot. Fly-out tweens grow from it to 1, and
    /// fly-in tweens shrink to it unless the collect event carries NoScale. It is a static
    /// non-const field, so changing it affects every dock.
    /// </summary>
    public static float ITEMS_SCALE_IN_SLOT = 0.6f;

    /// <summary>
    /// Item name to slot GameObject; a name is present exactly while its slot belongs to the dock
    /// layout. Its Count, taken before adding, is the layout index of a new slot.
    /// </summary>
    private Dictionary<string, GameObject> _ObstacleUnlockingItemsContainerList;
    /// <summary>
    /// Item names in slot creation order. RelocationObstacleIcon uses the position in this list as
    /// the layout index, so every add or remove must happen here and in the dictionary together.
    /// </summary>
    private List<string> _obstaclesKeysList;
    private GameObject _dock;
    /// <summary>
    /// Read once in Awake from the dock's RectTransform; later size changes of the dock are not
    /// picked up by the layout.
    /// </summary>
    private float _dockHeight;
    /// <summary>
    /// Slot size taken from the most recently created slot instance; zero until the first slot
    /// exists.
    /// </summary>
    private float _itemSlotHeight;
    private float _itemSlotWidth;
    /// <summary>
    /// Anchored position of the first slot: x is 0 and y is half the dock height minus half a slot
    /// height, recomputed on each slot creation. Example: dock 400 and slot 80 give y = 160.
    /// </summary>
    private Vector2 _basePos;

    /// <summary>
    /// Slots per column: index / 4 picks the column and index % 4 the row. Example: index 5 is
    /// column 1, row 1.
    /// </summary>
    private const int VERTICAL_SLOTS = 4;

    /// <summary>
    /// Arrows are created lazily by the tutorial checks and set back to null when hidden, so a
    /// later check builds a fresh one.
    /// </summary>
    private ArrowScript _arrowAtFire_40;
    private ArrowScript _arrowAtWind_43;
    private ArrowScript _arrowAtGem_46;

    void Awake()
    {
        // These subscriptions keep this component referenced by the static events until OnDestroy
        // removes exactly the same handlers.
        EventManager.OnObstacleItemCollectedEvent  += OnObstacleItemCollectedEvent;
        EventManager.OnObstacleItemUsedEvent        += OnObstacleItemUsedEvent;
        EventManager.OnObstacleItemSaveLoadEvent    += OnObstacleItemSaveLoadEvent;
        EventManager.OnGemBlockerKeyUsedEvent       += OnGemBlockerKeyUsedEvent;

        EventManager.OnTutorialWindowClosedEvent    += OnTutorialWindowClosed;

        _ObstacleUnlockingItemsContainerList    = new Dictionary<string, GameObject>();
        _obstaclesKeysList                      = new List<string>();

        _dock = gameObject;
        _dockHeight = _dock.GetComponent<RectTransform>().rect.height;
    }

    private void OnDestroy()
    {
        EventManager.OnObstacleItemCollectedEvent  -= OnObstacleItemCollectedEvent;
        EventManager.OnObstacleItemUsedEvent        -= OnObstacleItemUsedEvent;
        EventManager.OnObstacleItemSaveLoadEvent    -= OnObstacleItemSaveLoadEvent;
        EventManager.OnGemBlockerKeyUsedEvent       -= OnGemBlockerKeyUsedEvent;

        EventManager.OnTutorialWindowClosedEvent    -= OnTutorialWindowClosed;
    }

    /// <summary>
    /// Handles both directions of save/load, chosen by which key the event data holds; if it holds
    /// neither, nothing happens.
    /// </summary>
    private void OnObstacleItemSaveLoadEvent(EventData e)
    {
        // Only names are saved: one entry per slot whatever its count, so a slot showing three
        // items is stored once.
        if (e.Data.ContainsKey("Save"))
        {
            // collected obstacle keys
            foreach (var element in _ObstacleUnlockingItemsContainerList)
            {
                // saving any picked item slot (keys or other item - any item saved)
                Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedOBItems.Add(element.Key);
            }

            // collected gem blocker keys
            foreach (GameData.ItemType key in Singleton<GameManager>.Instance.Player.GemBlockerItems)
            {
                // Gem blocker keys come from the player's own list rather than from the dock's
                // slots.
                Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedGemBlockerItems.Add(key);
            }
        }
        else if (e.Data.ContainsKey("Load"))
        {
            // load obstacle keys
            foreach (string element in Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedOBItems)
            {
                // create slot, collect item without checking pos and stuff
                EventData ebis = new EventData("ObstacleItemCollectedEvent");
                // NoAnim makes the collect handler snap the image into the slot instead of
                // tweening it. x and y must be boxed floats because the handler unboxes them with
                // (float).
                ebis.Data["NoAnim"] = true;
                ebis.Data["itemName"] = element;
                ebis.Data["x"] = 0f;
                ebis.Data["y"] = 0f;
                // Called before AddObstacleItem, so the count the handler reads does not yet
                // include this item; a name whose count is still 0 or 1 takes the new-slot branch.
                OnObstacleItemCollectedEvent(ebis);
                Singleton<GameManager>.Instance.Player.AddObstacleItem(GameData.GetInventoryItemFromString(element));
            }
            // load gem blocker keys
            foreach (GameData.ItemType key in Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedGemBlockerItems)
            {
                Singleton<GameManager>.Instance.Player.GemBlockerItems.Add(key);
            }
        }
    }

    /// <summary>
    /// Flies one gem key from its slot to the board position in the event data, then asks the board
    /// to unlock gem lockers from start_cell. Expects itemName, canvas, position and start_cell in
    /// the data.
    /// </summary>
    private void OnGemBlockerKeyUsedEvent(EventData e)
    {
        // 1. Decrease count and move key out
        string itemName = (string)e.Data["itemName"];
        // count items of type = GetObstcleItemsCount
        int oldItemCount = Singleton<GameManager>.Instance.Player.GetObstcleItemsCount(GameData.GetInventoryItemFromString(itemName));

        // Without a slot for this name there is nothing to animate, so the event is ignored.
        if (_ObstacleUnlockingItemsContainerList.Count <= 0)
        {
            return;
        }
        if (!_ObstacleUnlockingItemsContainerList.ContainsKey(itemName))
        {
            return;
        }
        // current key slot
        GameObject currentObstacle                  = _ObstacleUnlockingItemsContainerList[itemName];
        // current key slot image
        GameObject obstacleImage                    = HelperFunctions.GetChildGameObject(currentObstacle, @"Image");

        // The count was read before any change, so 1 means this key empties the slot.
        bool lastItem = oldItemCount == 1;
        if (lastItem)
        {
            // last item -> move out exactly it
            Image bgImg                 = currentObstacle.GetComponent<Image>();

            // The first call snaps the slot background to opaque instantly, so the 0.1 s fade
            // below always starts from full alpha even if an earlier fade was running.
            bgImg.CrossFadeAlpha(1.0f, 0.0f, true);
            bgImg.CrossFadeAlpha(0.0f, 0.1f, true);

            _ObstacleUnlockingItemsContainerList[itemName] = null;
            // The name leaves both collections before relocation, keeping the index-based layout
            // consistent. The slot object itself stays alive until the tween chain destroys it.
            _ObstacleUnlockingItemsContainerList.Remove(itemName);
            _obstaclesKeysList.Remove(itemName);

            RelocationObstacleIcon();
        }
        else
        {
            // not last item -> creating a copy and decreasing count before animation
            GameObject newObstacleImage = Instantiate(obstacleImage);
            // When items remain, the original image stays in the slot. The clone, placed in the
            // same parent at the same world position, is what flies out and gets destroyed.
            newObstacleImage.transform.SetParent(obstacleImage.transform.parent, false);
            newObstacleImage.transform.position = obstacleImage.transform.position;
            obstacleImage = newObstacleImage;
        }
        // The label drops at once, before the flight starts; for example, 3 becomes 2. For the
        // last item, this sets 0 on a slot that is already fading out.
        currentObstacle.GetComponent<ObstacleItemSlotController>().SetCount(oldItemCount - 1);

        // 2. Calculating fly animation positions
        Canvas EventCanvas          = (Canvas)e.Data["canvas"];

        RectTransform parentSlotTransform        = obstacleImage.GetComponent<RectTransform>();
        Vector3 currentOBImagePosition  = parentSlotTransform.anchoredPosition3D;

        Vector3 position = (Vector3)e.Data["position"];
        // Converts the offset in position into this image's anchored space: with world position at
        // zero, adding the offset and reading the anchored position back gives the target. The
        // original anchored position is restored right after, so the flight starts from the slot.
        obstacleImage.transform.position = Vector3.zero;
        obstacleImage.GetComponent<RectTransform>().anchoredPosition3D += position;
        position = obstacleImage.GetComponent<RectTransform>().anchoredPosition3D;

        obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = currentOBImagePosition;

        // 3. Move key image to the gems rect
        Singleton<GameManager>.Instance.Player.MatchBoardData.IsGemsWorks = true;
        // The flight waits EFFECTS_FLY_OBSTACLE_DELAY_TIME, then eases from the slot to the
        // target; the unlock request and cleanup all happen in the completion callback.
        LeanTween.value(obstacleImage, currentOBImagePosition, position, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).
            setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE).setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME).
            setOnUpdate((Vector3 val) =>
            {
                obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = val;
            }).setOnComplete(() =>
            {
                // 4. Use gem key, start locker destroying
                EventData et        = new EventData("OnUnlockGemLockersEvent");
                // The board receives the key name and the start cell copied from the triggering
                // event.
                et.Data["key"]      = itemName;
                et.Data["start_cell"] = e.Data["start_cell"];
                Singleton<GameManager>.Instance.EventManager.CallOnUnlockGemLockersEvent(et);

                // fade out
                LeanTween.value(obstacleImage, 1.0f, 0.0f, 0.3f).
                    setOnUpdate((float val) =>
                    {
                        // The fade and the 3x scale below both last 0.3 s and run together.
                        obstacleImage.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, val);
                    });

                // scale up
                LeanTween.scale(obstacleImage, Vector3.one * 3.0f, 0.3f).setOnComplete(() =>
                {
                    // lastItem is captured from the outer call. Destroying the slot also destroys
                    // its child image, while in the clone case only the clone goes.
                    if (lastItem)
                    {
                        Destroy(currentObstacle /*slot*/, 0.3f);
                    }
                    else
                    {
                        Destroy(obstacleImage /*actually image*/, 0.3f);
                    }
                });
            });
    }

    /// <summary>
    /// Flies a used item out of its slot after removing it from the player's inventory.
    /// treasure_map goes to a board offset and fades there. Any other item flies to the world
    /// origin, then hands off to obstacle or powerup logic depending on the flag in the event data.
    /// </summary>
    private void OnObstacleItemUsedEvent(EventData e)
    {
        // 1. Decrease count and move key out
        string itemName = (string)e.Data["itemName"];
        // count items of type = GetObstcleItemsCount
        int oldItemCount = Singleton<GameManager>.Instance.Player.GetObstcleItemsCount(GameData.GetInventoryItemFromString(itemName));

        bool flipped = false;
        // Flipped is read before the slot checks, so obstacleId must address an entry in
        // ObstaclesData whenever it is sent.
        if (e.Data.ContainsKey("obstacleId"))
        {
            int obstacleId = (int)e.Data["obstacleId"];
            flipped = Singleton<GameManager>.Instance.Player.MatchBoardData.ObstaclesData[obstacleId].Flipped;
        }

        if (_ObstacleUnlockingItemsContainerList.Count <= 0)
        {
            return;
        }
        if (!_ObstacleUnlockingItemsContainerList.ContainsKey(itemName))
        {
            return;
        }

        // current obstacle slot
        GameObject currentObstacle      = _ObstacleUnlockingItemsContainerList[itemName];
        GameObject obstacleImage        = HelperFunctions.GetChildGameObject(currentObstacle, @"Image");

        bool lastItem = oldItemCount == 1;

        // Runs only when a slot exists, since the early returns above come first. lastItem still
        // relies on the count read before this removal.
        Singleton<GameManager>.Instance.Player.RemoveObstacleItem(GameData.GetInventoryItemFromString(itemName));
        if (lastItem)
        {
            // last item -> move out exactly it
            Image bgImg = currentObstacle.GetComponent<Image>();

            bgImg.CrossFadeAlpha(1.0f, 0.0f, true);
            bgImg.CrossFadeAlpha(0.0f, 0.1f, true);

            _ObstacleUnlockingItemsContainerList[itemName] = null;
            _ObstacleUnlockingItemsContainerList.Remove(itemName);
            _obstaclesKeysList.Remove(itemName);

            RelocationObstacleIcon();
        }
        else
        {
            // not last item -> creating a copy and decreasing count before animation
            GameObject newObstacleImage = Instantiate(obstacleImage);
            newObstacleImage.transform.SetParent(obstacleImage.transform.parent, false);
            newObstacleImage.transform.position = obstacleImage.transform.position;
            obstacleImage = newObstacleImage;
        }
        
        currentObstacle.GetComponent<ObstacleItemSlotController>().SetCount(oldItemCount - 1);

        // 2. Calculating fly animation positions
        Vector3 position    = obstacleImage.transform.position;
        // finalPosition stays Vector3.zero for every item except treasure_map, so those items fly
        // to the world origin.
        Vector3 finalPosition  = Vector3.zero;

        // treasure_map uses the same offset-to-anchored conversion as the gem key path, then
        // shifts the target by fixed amounts.
        if (itemName == @"treasure_map")
        {
            Vector3 currentOBImagePosition = obstacleImage.GetComponent<RectTransform>().anchoredPosition3D;
            finalPosition = (Vector3)e.Data["position"];
            obstacleImage.transform.position = Vector3.zero;
            obstacleImage.GetComponent<RectTransform>().anchoredPosition3D += finalPosition;
            finalPosition = obstacleImage.GetComponent<RectTransform>().anchoredPosition3D;

            // Example: a converted target of (100, 200) becomes (145, 160).
            finalPosition.x += 45f;
            finalPosition.y -= 40f;

            obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = currentOBImagePosition;

            // scale
            LeanTween.value(obstacleImage, ITEMS_SCALE_IN_SLOT, 1.0f, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).
                setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME). // a little delay
                setOnUpdate((float val) =>
                {
                    obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val, val, 1.0f);
                });

            // position
            LeanTween.value(obstacleImage, currentOBImagePosition, finalPosition, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).
                setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE).
                setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME). // a little delay
                setOnUpdate((Vector3 val) =>
                {
                    obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = val;
                }).setOnComplete(() =>
                {
                    Image obImageComponent = obstacleImage.GetComponent<Image>();

                    // After arrival, the image fades over 1 s while its scale grows from 1 to 2,
                    // since 2 - val runs from 1 to 2 as val runs from 1 to 0.
                    LeanTween.value(obstacleImage, 1.0f, 0.0f, 1.0f).
                        setOnUpdate((float val) =>
                        {
                            Color c = obImageComponent.color;
                            c.a = val;
                            obImageComponent.color = c;

                            obstacleImage.transform.localScale = new Vector3(2 - val, 2 - val, 1.0f);
                        }).setOnComplete(() =>                        
                        {
                            if (lastItem)
                            {
                                Destroy(currentObstacle /*slot*/, 0.2f);
                            }
                            else
                            {
                                Destroy(obstacleImage /*actually image*/, 0.2f);
                            }
                        });
                });
        }
        else
        {
            // flipParam mirrors the X scale: -1 for OB_doorkey when the obstacle is not flipped,
            // otherwise 1, including when no obstacleId was sent.
            float flipParam = 1.0f;
            if (itemName == "OB_doorkey" && !flipped)
            {
                flipParam = -1.0f;
            }

            // scale
            LeanTween.value(obstacleImage, ITEMS_SCALE_IN_SLOT, 1.0f, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).
                setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME). // a little delay
                setOnUpdate((float val) =>
                {
                    obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val * flipParam, val, 1.0f);
                });

            // position
            LeanTween.value(obstacleImage, position, finalPosition, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).
                setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE).
                setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME). // a little delay
                setOnUpdate((Vector3 val) =>
                {
                    // This tween works in world space, unlike the anchored-space tweens used for
                    // treasure_map and gem keys.
                    obstacleImage.transform.position = val;
                }).setOnComplete(() =>
                {
                    // 3. Use obstacle, start obstacle deletion animation in board class
                    if (e.Data.ContainsKey("handled_by_obstacle"))
                    {
                        // handled_by_obstacle also needs obstacleId in the data; the board plays
                        // the unlock animation for that obstacle once the item arrives.
                        int obstacleId = (int)e.Data["obstacleId"];

                        EventData et = new EventData("OnPlayObstacleUnlockAnimEvent");
                        et.Data["obstacleId"] = obstacleId;
                        Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(et);

                        if (lastItem)
                        {
                            Destroy(currentObstacle /*slot*/, 0.2f);
                        }
                        else
                        {
                            Destroy(obstacleImage /*actually image*/, 0.2f);
                        }
                    }
                    else if (e.Data.ContainsKey("handled_by_powerup"))
                    {
                        Image obImageComponent = obstacleImage.GetComponent<Image>();
                        // time drives the fade, the 1-to-3 scale and the powerup trigger at half
                        // of it, which is 0.5 s.
                        float time = 1.0f;

                        LeanTween.value(obstacleImage, 1.0f, 0.0f, time).
                            setOnUpdate((float val) =>
                            {
                                Color c = obImageComponent.color;
                                c.a = val;
                                obImageComponent.color = c;
                            });

                        // The powerup is applied mid-fade rather than when the image disappears.
                        LeanTween.delayedCall(time/2, () =>
                        {
                            EventData et = new EventData("OnUsePowerupAfterItemAnimEvent");
                            et.Data["instaPowerupItem"] = itemName;
                            Singleton<GameManager>.Instance.EventManager.CallOnUsePowerupAfterItemAnimEvent(et);
                        });

                        LeanTween.value(obstacleImage, 1.0f, 3.0f, time).
                            setOnUpdate((float val) =>
                            {
                                obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val * flipParam, val, 1.0f);
                            }).setOnComplete(() =>
                            {
                                if (lastItem)
                                {
                                    // Detaching first takes the slot out of the dock's hierarchy
                                    // right away, since Destroy takes effect only at the end of
                                    // the frame.
                                    currentObstacle.transform.SetParent(null);
                                    Destroy(currentObstacle /*slot*/);
                                }
                                else
                                {
                                    Destroy(obstacleImage /*actually image*/);
                                }
                            });
                    }
                });
        }
    }

    /// <summary>
    /// Reorder slot in dock after item-obstacle OR key-gem used
    /// </summary>
    private void RelocationObstacleIcon()
    {
        // Re-lays every remaining slot by its index in _obstaclesKeysList, tweening from where it
        // is now. Example with dock height 400, slot height 80 and
        // EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT 10: _basePos.y is 160, and index 5 goes to x =
        // EFFECTS_FLY_OBSTACLE_WIDTH, y = 160 - 1 * 90 = 70.
        int itemsCount = _ObstacleUnlockingItemsContainerList.Count;

        for (int i = 0; i < itemsCount; i++)
        {
            // Indexing the list into the dictionary relies on both holding the same names. Each
            // slot in turn is moved to first sibling, so the last slot in the list ends up first
            // in the hierarchy.
            GameObject currentObstacle = _ObstacleUnlockingItemsContainerList[_obstaclesKeysList[i]];

            // move to start
            currentObstacle.transform.SetAsFirstSibling();

            Vector3 currentObstaclePosition = currentObstacle.GetComponent<RectTransform>().anchoredPosition3D;

            // calculate position            
            int curI = i;
            // This is the same formula as CreateSlotForItem, so a slot relocated to index i lands
            // where a new slot at index i would be created.
            Vector3 newPosition = new Vector3(curI / VERTICAL_SLOTS * UIConsts.EFFECTS_FLY_OBSTACLE_WIDTH, _basePos.y - ((curI) % VERTICAL_SLOTS) * (_itemSlotHeight + UIConsts.EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT), 0f);

            // animate relocation of current container
            LeanTween.value(currentObstacle, currentObstaclePosition, newPosition, UIConsts.EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME).
                setEase(UIConsts.EFFECTS_RELOCATION_OBSTACLE_EASE).
                setDelay(UIConsts.EFFECTS_RELOCATION_OBSTACLE_DELAY_TIME).
                setOnUpdate((Vector3 val) =>
                {
                    currentObstacle.GetComponent<RectTransform>().anchoredPosition3D = val;
                });
        }
    }
    /// <summary>
    /// Get slot position for fly animation maker (for initial positioning)
    /// </summary>
    public Vector3 GetSlotPosition(string itemName)
    {
        // Returns the slot's anchored position moved right by a little more than half a slot
        // width; for example, width 95 gives +50. Returns Vector3.zero when the name has no slot.
        if (_ObstacleUnlockingItemsContainerList.ContainsKey(itemName))
        {
            Vector3 pos = _ObstacleUnlockingItemsContainerList[itemName].GetComponent<RectTransform>().anchoredPosition3D;
            pos.x += _itemSlotWidth / 1.9f;
            return pos;
        }
        return Vector3.zero;
    }

    private void CreateSlotForItem(string itemName)
    {
        // Each slot is a fresh instance of the prefab under the dock, starting with count 1. Its
        // rect size then overwrites the shared slot dimensions used by relocation.
        GameObject newObstacleUnlockingItemsContainer = (GameObject)Instantiate(Resources.Load(@"Prefabs/UI/match_3_main_menu/ObstacleUnlockingItemsContainer"));
        newObstacleUnlockingItemsContainer.name = "ObstacleSlot_" + itemName;
        newObstacleUnlockingItemsContainer.transform.SetParent(_dock.transform, false);
        newObstacleUnlockingItemsContainer.GetComponent<ObstacleItemSlotController>().SetCount(1);
        _itemSlotWidth = newObstacleUnlockingItemsContainer.GetComponent<RectTransform>().rect.width;
        _itemSlotHeight = newObstacleUnlockingItemsContainer.GetComponent<RectTransform>().rect.height;

        float slotHeight = _itemSlotHeight;
        // This count is taken before the Add below, so a dock with 4 slots places the new one at
        // index 4: column 1, row 0.
        int currentItemsCount = _ObstacleUnlockingItemsContainerList.Count;
        
        _basePos = new Vector2(0f, _dockHeight / 2 - slotHeight / 2);
        newObstacleUnlockingItemsContainer.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(currentItemsCount / VERTICAL_SLOTS * UIConsts.EFFECTS_FLY_OBSTACLE_WIDTH, _basePos.y - ((currentItemsCount) % VERTICAL_SLOTS) * (_itemSlotHeight + UIConsts.EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT), 0f);
        newObstacleUnlockingItemsContainer.transform.localScale = new Vector3(1f, 1f, 1f);

        _ObstacleUnlockingItemsContainerList.Add(itemName, newObstacleUnlockingItemsContainer);
        _obstaclesKeysList.Add(itemName);

        // Tutorial arrows are checked 3 s later, on the slot instance captured here.
        LeanTween.delayedCall(3f, () =>
        {
            CheckTutors(newObstacleUnlockingItemsContainer, itemName);
        });
    }

    /// <summary>
    /// Entry point for both live pickups and loaded items. It expects itemName, and for counts of 0
    /// or 1 also x and y as boxed floats giving the anchored start of the flight.
    /// </summary>
    private void OnObstacleItemCollectedEvent(EventData e)
    {
        string itemName = (string)e.Data["itemName"];

        // Insta_bomb never gets a slot.
        if (itemName == "Insta_bomb")
        {
            return;
        }

        // Tutorial 14 is queued with a 1 s delay on every slot-bearing pickup until it is marked
        // shown.
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("14"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("14", 1f, false);
        }

        // count items of type = GetObstcleItemsCount
        int itemCount = Singleton<GameManager>.Instance.Player.GetObstcleItemsCount(GameData.GetInventoryItemFromString(itemName));

        // creating a new slot for obstacle which is collecting first time
        if (!_ObstacleUnlockingItemsContainerList.ContainsKey(itemName))
        {
            // A missing slot is created first, so the dictionary lookup below always succeeds.
            CreateSlotForItem(itemName);
        }
        GameObject newObstacleUnlockingItemsContainer = _ObstacleUnlockingItemsContainerList[itemName];

        // update slot
        if (itemCount > 1)
        {
            // When the player already has more than one, only the label changes, delayed by the
            // fly tween time.
            LeanTween.delayedCall(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME, () =>
            {
                newObstacleUnlockingItemsContainer.GetComponent<ObstacleItemSlotController>().SetCount(itemCount);
            });
        }
        else // create new slot, NoAnim used only at loading
        {
            // Counts of 0 or 1 rebuild the slot's visuals: the background fades in over 0.2 s, and
            // the child image gets the item's sprite at native size, fully transparent.
            Vector3 position            = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0f);
            Vector3 slotPosition        = new Vector3(0f, 0f, 0f);
            
            GameObject obstacleSlot     = _ObstacleUnlockingItemsContainerList[itemName];
            Image obstacleSlotImage     = obstacleSlot.GetComponent<Image>();
            obstacleSlotImage.CrossFadeAlpha(0.0f, 0.0f, true);
            obstacleSlotImage.CrossFadeAlpha(1.0f, 0.2f, true);

            GameData.ItemType item = GameData.GetInventoryItemFromString(itemName);
            Sprite itemSprite = Singleton<GameManager>.Instance.ItemSprites[item];
            GameObject obstacleImage = HelperFunctions.GetChildGameObject(obstacleSlot, @"Image");

            RectTransform imgRect       = obstacleImage.GetComponent<RectTransform>();
            imgRect.anchoredPosition3D  = position;

            Image currentImage = obstacleImage.GetComponent<Image>();
            currentImage.sprite = itemSprite;
            Color itemColor = currentImage.color;
            itemColor.a = 0.0f;
            currentImage.color = itemColor;
            currentImage.SetNativeSize();

            // The target is anchored (0,0,0) inside the parent slot. The image stays transparent
            // through the tween and turns white 0.2 s after it lands.
            if (!e.Data.ContainsKey("NoAnim"))
            {
                float finalScaleParam = ITEMS_SCALE_IN_SLOT;
                if (e.Data.ContainsKey("NoScale"))
                {
                    finalScaleParam = 1.0f;
                }

                //scale
                LeanTween.value(obstacleImage, 1.0f, finalScaleParam, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).
                    setOnUpdate((float val) =>
                    {
                        obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val, val, 1.0f);
                    });

                //position
                LeanTween.value(obstacleImage, position, slotPosition, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME).
                    setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE).
                    setOnUpdate((Vector3 val) =>
                    {
                        obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = val;
                    }).setOnComplete(() =>
                    {
                        //return image color opacity to 1 in a little delay
                        LeanTween.delayedCall(0.2f, () =>
                            {
                                currentImage.color = Color.white;

                                // A treasure_map arrival also asks the game to try unlocking the
                                // cave.
                                if (item == GameData.ItemType.treasure_map)
                                {
                                    EventData et = new EventData("OnTryUnlockCaveEvent");
                                    Singleton<GameManager>.Instance.EventManager.CallOnTryUnlockCaveEvent(et);
                                }
                            });
                    });
            }
            else
            {
                // NoAnim applies the tween's end state at once, without the delayed color change
                // or cave check.
                obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(ITEMS_SCALE_IN_SLOT, ITEMS_SCALE_IN_SLOT, 1.0f);
                imgRect.anchoredPosition3D = slotPosition;
                currentImage.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Shows tutorial 40 with an arrow on the slot, only for Insta_fire and only until the player
    /// has it marked shown. An existing arrow is reused rather than created again.
    /// </summary>
    private void CheckTutor40(GameObject parentForArrow, string itemName)
    {
        if (Singleton<GameManager>.Instance.Player.IsTutorialShowed(@"40"))
            return;
        if (itemName != @"Insta_fire")
            return;

        if (_arrowAtFire_40 == null)
        {
            _arrowAtFire_40 = Tutor.CreateArrow(true, parentForArrow.transform);
            _arrowAtFire_40.gameObject.name = @"arrow_at_fire";
            _arrowAtFire_40.SetFromRightToLeft();
            _arrowAtFire_40.transform.localPosition = new Vector3(Consts.ARROW_AT_OBSTACLE_ITEM_PANEL_X, 0.0f, -0.1f);
        }
        _arrowAtFire_40.ShowArrow();

        Singleton<GameManager>.Instance.ShowTutorial(@"40", false);
    }

    /// <summary>
    /// Hides the arrow, destroys it 0.6 s later and clears the field, so a later check creates a
    /// new one; calling it with no arrow does nothing.
    /// </summary>
    public void TryHideArrowAtFire_40()
    {
        if (_arrowAtFire_40 != null)
        {
            _arrowAtFire_40.HideArrow();
            Destroy(_arrowAtFire_40.gameObject, 0.6f);
            _arrowAtFire_40 = null;
        }
    }

    /// <summary>
    /// Same pattern as CheckTutor40, for Insta_tornado and tutorial 43.
    /// </summary>
    private void CheckTutor43(GameObject parentForArrow, string itemName)
    {
        if (Singleton<GameManager>.Instance.Player.IsTutorialShowed(@"43"))
        {
            return;
        }
        if (itemName != @"Insta_tornado")
        {
            return;
        }

        if (_arrowAtWind_43 == null)
        {
            _arrowAtWind_43 = Tutor.CreateArrow(true, parentForArrow.transform);
            _arrowAtWind_43.gameObject.name = @"arrow_at_wind";
            _arrowAtWind_43.SetFromRightToLeft();
            _arrowAtWind_43.transform.localPosition = new Vector3(Consts.ARROW_AT_OBSTACLE_ITEM_PANEL_X, 0.0f, -0.1f);
        }
        _arrowAtWind_43.ShowArrow();

        Singleton<GameManager>.Instance.ShowTutorial(@"43", false);
    }

    public void TryHideArrowAtWind_43()
    {
        if (_arrowAtWind_43 != null)
        {
            _arrowAtWind_43.HideArrow();
            Destroy(_arrowAtWind_43.gameObject, 0.6f);
            _arrowAtWind_43 = null;
        }
    }

    /// <summary>
    /// Same pattern for tutorial 46, triggered by any of the four gem names.
    /// </summary>
    private void CheckTutor46(GameObject parentForArrow, string itemName)
    {
        if (Singleton<GameManager>.Instance.Player.IsTutorialShowed(@"46"))
        {
            return;
        }
        if (itemName != @"triangle_gem" && itemName != @"diamond_gem" && itemName != @"circle_gem" && itemName != @"oval_gem")
        {
            return;
        }

        if (_arrowAtGem_46 == null)
        {
            _arrowAtGem_46 = Tutor.CreateArrow(true, parentForArrow.transform);
            _arrowAtGem_46.gameObject.name = @"arrow_at_wind";
            _arrowAtGem_46.SetFromRightToLeft();
            _arrowAtGem_46.transform.localPosition = new Vector3(Consts.ARROW_AT_OBSTACLE_ITEM_PANEL_X, 0.0f, -0.1f);
        }
        _arrowAtGem_46.ShowArrow();

        Singleton<GameManager>.Instance.ShowTutorial(@"46", false);
    }

    public void TryHideArrowAtGem_46()
    {
        if (_arrowAtGem_46 != null)
        {
            _arrowAtGem_46.HideArrow();
            Destroy(_arrowAtGem_46.gameObject, 0.6f);
            _arrowAtGem_46 = null;
        }
    }

    /// <summary>
    /// Each check filters on disjoint item names, so at most one arrow is shown for a given slot.
    /// </summary>
    private void CheckTutors(GameObject parentForArrow, string itemName)
    {
        CheckTutor40(parentForArrow, itemName);
        CheckTutor43(parentForArrow, itemName);
        CheckTutor46(parentForArrow, itemName);
    }

    /// <summary>
    /// Any tutorial window closing hides all three arrows, whichever tutorial it belonged to.
    /// </summary>
    private void OnTutorialWindowClosed(EventData e)
    {
        TryHideArrowAtFire_40();
        TryHideArrowAtWind_43();
        TryHideArrowAtGem_46();
    }
}
