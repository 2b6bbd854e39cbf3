/*
 * Drives the design-mode UI for a flat. It fills the furniture info window, wires the selected
 * furniture's control panel (a rotation or height slider, 45° turns, lock, align and a two-tap
 * remove) and applies a chosen style's materials and patterns to room floors and walls. It also
 * updates the step indicator, toggles window, door and false-ceiling visibility, and builds the
 * window and door pickers from Resources. Most methods write to the local view `dv` and then
 * mirror the same change into `dlc`/`dlc.dlv`, so both views stay in step. State is shared through
 * `Furniture.SelectedFurniture`, `Window.SelectedWindow`, `Door.SelectedDoor` and
 * `AlignFurnitureMovement`.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;

public partial class DesignController : Controller
{
    /// <summary>
    /// Fills both furniture info windows (`dv` and `dlc.dlv`) from the data on the button linked to
    /// the selected furniture, then shows them. `Furniture.SelectedFurniture` and its
    /// `FollowFurnitureBtn` must be non-null. A null `BtnFurntirueData` still opens the windows,
    /// with empty title and detail text.
    /// </summary>
    public void SetFurnitureInfo()
    {
        FurnitureBtn _b = Furniture.SelectedFurniture.FollowFurnitureBtn;
        FurnitureData _fd = _b.BtnFurntirueData;
        
        string[] textstr;
        string pricestr;
        
        if (_fd != null)
        {
            // The first line of the detail becomes the title. For example, "Sofa\nLeather, 3
            // seats" gives the title "Sofa". `Split` always returns at least one element, so
            // `textstr[0]` exists.
            textstr = _fd.detail.ToString().Split('\n');
            pricestr = _fd.price;
        }
        else
        {
            // A single empty element keeps the `textstr[0]` lookups below valid when there is no
            // data.
            textstr = new string[]{""};
            pricestr = "";           
        }

        dv.FurnitureWindow.Find("Title").GetComponent<Text>().text = textstr[0];
        dlc.dlv.FurnitureWindow.Find("Title").GetComponent<Text>().text = textstr[0];

        // Only the exact string "0" counts as "no price". For example, "1200" shows "$ 1200",
        // while the empty price used for missing data shows just "$ ".
        if (pricestr == "0")
        {
            dv.FurnitureWindow.Find("Price").GetComponent<Text>().text = "N/A";
            dlc.dlv.FurnitureWindow.Find("Price").GetComponent<Text>().text = "N/A";
        }
        else
        {
            dv.FurnitureWindow.Find("Price").GetComponent<Text>().text = "$ " + pricestr;
            dlc.dlv.FurnitureWindow.Find("Price").GetComponent<Text>().text = "$ " + pricestr;
        }
        
        dv.FurnitureWindow.Find("Detail").GetComponent<Text>().text = _fd != null ? _fd.detail : "";
        dlc.dlv.FurnitureWindow.Find("Detail").GetComponent<Text>().text = _fd != null ? _fd.detail : "";
        
        // Two separate coroutines load the image, one into each view's Img component.
        StartCoroutine(_b.DownloadFurnitureTexture(_fd,dv.FurnitureWindow.Find("Img").GetComponent<Image>()));
        StartCoroutine(_b.DownloadFurnitureTexture(_fd,dlc.dlv.FurnitureWindow.Find("Img").GetComponent<Image>()));
        
        
        dv.FurnitureWindow.gameObject.SetActive(true);
        dlc.dlv.FurnitureWindow.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Rebuilds every listener on the control panel for the current selection each time it is
    /// called, so the handlers always act on the furniture selected at that moment. Passing false
    /// hides the bounds, the measurement and the panel instead. Bathroom furniture is skipped
    /// before the `dlc` mirror is called, so neither view changes for it.
    /// </summary>
    public void SetFurnitureControlPanel(bool state = true)
    {
        if (Furniture.SelectedFurniture == null)//狗家具可能在你按前清掉
            return;
        if (Furniture.SelectedFurniture is BathroomFurniture)
            return;
        dlc.SetFurnitureControlPanel(state);
        Transform _ctrlPanel = dv.FurnitureControlPanel;
        if (state == false)
        {
            Furniture.SelectedFurniture.ShowBoundsRenderer(false);
            Furniture.SelectedFurniture.ShowMeaurement(false);
            _ctrlPanel.gameObject.SetActive(false);
            return;
        }
        // Shows a selection hint taken from entry 112 of the language table, in the current
        // language.
        SelectingHintPanel.Instance.UpdateValue(VersionSelect.Instance.GetLangContext()[112][VersionSelect.Instance.GetLangIndex()]);
        // The rotation listener captures this local and ignores slider changes while it is false.
        // The flag only becomes true at the end of setup.
        bool firststuck = false;
        
        // link up contolbar
        _ctrlPanel.GetComponentInChildren<Slider>(true).onValueChanged.RemoveAllListeners();
        // For wall objects the slider moves the world Y position, with limits that keep the
        // object's bounds inside the wall height. For example, extents.y 0.3 on a 2.8-high first
        // wall gives a range of 0.3 to 2.5. The label shows the back arrow's Y in whole
        // millimetres, truncated, so 1.2345 becomes "1234mm".
        if (Furniture.SelectedFurniture is WallObject)
        {
            _ctrlPanel.GetComponentInChildren<Slider>(true).wholeNumbers = false;
            _ctrlPanel.GetComponentInChildren<Slider>(true).minValue = Furniture.SelectedFurniture.TotalRenderersBounds.extents.y;
            _ctrlPanel.GetComponentInChildren<Slider>(true).maxValue = CurrentRoom.GetWallList()[0].Height - Furniture.SelectedFurniture.TotalRenderersBounds.extents.y;
            _ctrlPanel.GetComponentInChildren<Slider>(true).value = Furniture.SelectedFurniture.transform.position.y;
            _ctrlPanel.Find("RoSlider/value").GetComponent<Text>().text = ((int) (Furniture.SelectedFurniture.backArrow.transform.position.y * 1000)).ToString() + "mm";
            
            // Labels the slider as height, matching the Y-position behaviour set up here.
            _ctrlPanel.Find("RoSlider/title").GetComponent<Text>().text = "高度 :";
            _ctrlPanel.GetComponentInChildren<Slider>(true).onValueChanged.AddListener((value) =>
            {
                Furniture.SelectedFurniture.transform.position = 
                    new Vector3(
                        Furniture.SelectedFurniture.transform.position.x, 
                        value, 
                        Furniture.SelectedFurniture.transform.position.z
                    );
                _ctrlPanel.Find("RoSlider/value").GetComponent<Text>().text = ((int)(Furniture.SelectedFurniture.backArrow.transform.position.y * 1000)).ToString() + "mm";                
            });
        }
        else
        {
            // For other furniture the slider is a whole-degree rotation from 0 to 360, starting at
            // the current local Y angle.
            _ctrlPanel.GetComponentInChildren<Slider>(true).wholeNumbers = true;
            _ctrlPanel.GetComponentInChildren<Slider>(true).minValue = 0;
            _ctrlPanel.GetComponentInChildren<Slider>(true).maxValue = 360;
            _ctrlPanel.GetComponentInChildren<Slider>(true).value = (int)Furniture.SelectedFurniture.transform.localRotation.eulerAngles.y;
            _ctrlPanel.Find("RoSlider/value").GetComponent<Text>().text = ((int) Furniture.SelectedFurniture.transform.localRotation.eulerAngles.y).ToString() + "°";
            
            _ctrlPanel.Find("RoSlider/title").GetComponent<Text>().text = "旋轉 :";
            _ctrlPanel.GetComponentInChildren<Slider>(true).onValueChanged.AddListener((value) =>
            {
                if (!firststuck)
                    return;
                // Snaps to a right angle within 10° below it: 85 becomes 90, 95 stays 95, 5
                // becomes 0 and 355 becomes 360. Writing the snapped value back to the slider
                // fires this listener again, but a snapped value maps to itself, so the second
                // pass stops.
                float _cvalue = 0;
                if (value <= 10)
                {
                    _cvalue = 0;
                }
                else if (value >= 80 && value <= 90)
                {
                    _cvalue = 90;
                }
                else if (value >= 170 && value <= 180)
                {
                    _cvalue = 180;
                }
                else if (value >= 260 && value <= 270)
                {
                    _cvalue = 270;
                }
                else if (value >= 350)
                {
                    _cvalue = 360;
                }
                else
                {
                    _cvalue = value;
                }
                _ctrlPanel.GetComponentInChildren<Slider>(true).value = _cvalue;
                
                // Only the Y Euler angle changes; local X and Z tilt are kept.
                Vector3 euler = Furniture.SelectedFurniture.transform.localEulerAngles;
                euler.y = _cvalue;
                Furniture.SelectedFurniture.transform.localEulerAngles = euler;
                _ctrlPanel.Find("RoSlider/value").GetComponent<Text>().text = _cvalue.ToString() + "°";
            });            
        }
        // Locked furniture cannot be turned or moved through the slider.
        _ctrlPanel.GetComponentInChildren<Slider>(true).interactable = !Furniture.SelectedFurniture.IsLock;
        
        // set up locked wall object height
        if (Furniture.SelectedFurniture is WallObject)
        {
            // The lock-height toggle is wired only for wall objects, and its button is hidden for
            // everything else further down. Like every button on this panel, it also cancels a
            // pending remove confirmation.
            WallObject _wo = Furniture.SelectedFurniture as WallObject;
            _ctrlPanel.Find("LockHeightBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            _ctrlPanel.Find("LockHeightBtn/highlight").gameObject.SetActive(_wo.LockHeight);
            _ctrlPanel.Find("LockHeightBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                _wo.LockHeight = !_wo.LockHeight;
                _ctrlPanel.Find("LockHeightBtn/highlight").gameObject.SetActive(_wo.LockHeight);
                _ctrlPanel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
                _ctrlPanel.Find("RemoveMeg").gameObject.SetActive(false);
            });
        }
        
        // setup rotate left 45 degree
        _ctrlPanel.Find("RoLeft45Btn").GetComponent<Button>().onClick.RemoveAllListeners();
        // Clearing the old listeners first keeps repeated calls from stacking several handlers on
        // one button.
        _ctrlPanel.Find("RoRight45Btn").GetComponent<Button>().onClick.RemoveAllListeners();
        _ctrlPanel.Find("LockBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        _ctrlPanel.Find("AlignBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        _ctrlPanel.Find("RemoveBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        // Turns left by setting the slider rather than the transform, so the turn goes through the
        // snapping listener. Angles wrap below zero: 30 becomes -15, which becomes 345, and 135
        // gives 90.
        _ctrlPanel.Find("RoLeft45Btn").GetComponent<Button>().onClick.AddListener(()=>
        {
            if (Furniture.SelectedFurniture.IsLock)
                return;
            float value = Furniture.SelectedFurniture.transform.localEulerAngles.y;
            value -= 45f;
            if (value < 0)
                value += 360;
            _ctrlPanel.GetComponentInChildren<Slider>(true).value = value;
            _ctrlPanel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
            _ctrlPanel.Find("RemoveMeg").gameObject.SetActive(false);
        });
        
        
        // Mirror of the left turn that wraps at 360: 330 + 45 gives 375, which becomes 15.
        _ctrlPanel.Find("RoRight45Btn").GetComponent<Button>().onClick.AddListener(()=>
        {
            if (Furniture.SelectedFurniture.IsLock)
                return;
            float value = Furniture.SelectedFurniture.transform.localEulerAngles.y;
            value += 45f;
            if (value >= 360)
                value -= 360;
            _ctrlPanel.GetComponentInChildren<Slider>(true).value = value;
            _ctrlPanel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
            _ctrlPanel.Find("RemoveMeg").gameObject.SetActive(false);
        });
        
        // setup lock
        _ctrlPanel.Find("LockBtn/highlight").gameObject.SetActive(Furniture.SelectedFurniture.IsLock);
        // The highlight is set to the negated old state just before the flag flips, so it ends up
        // matching the new lock state. While the item is locked the slider is hidden and disabled,
        // the turn buttons are hidden and the replace button is dimmed. The lock hint is only
        // shown on locking; unlocking does not hide it.
        _ctrlPanel.Find("LockBtn").GetComponent<Button>().onClick.AddListener(()=>{
            _ctrlPanel.Find("LockBtn/highlight").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock);
            Furniture.SelectedFurniture.IsLock = !Furniture.SelectedFurniture.IsLock;
            _ctrlPanel.GetComponentInChildren<Slider>(true).interactable = !Furniture.SelectedFurniture.IsLock;
            _ctrlPanel.Find("RoRight45Btn").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock && !(Furniture.SelectedFurniture is WallObject));
            _ctrlPanel.Find("RoLeft45Btn").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock && !(Furniture.SelectedFurniture is WallObject));
            _ctrlPanel.Find("RoSlider").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock);
            
            dv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/dim").gameObject.SetActive(Furniture.SelectedFurniture.IsLock);
            if (Furniture.SelectedFurniture.IsLock)
            {
                dv.LockFurnitureHint.gameObject.SetActive(true);
            }
            
            _ctrlPanel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
            _ctrlPanel.Find("RemoveMeg").gameObject.SetActive(false);
        });
        
        // Align Btn
        _ctrlPanel.Find("AlignBtn/highlight").gameObject.SetActive(AlignFurnitureMovement);
        // Toggles the shared `AlignFurnitureMovement` flag and updates the highlight in both
        // views.
        _ctrlPanel.Find("AlignBtn").GetComponent<Button>().onClick.AddListener(()=>{
            AlignFurnitureMovement = !AlignFurnitureMovement;
            _ctrlPanel.Find("AlignBtn/highlight").gameObject.SetActive(AlignFurnitureMovement);
            dlc.dlv.FurnitureControlPanel.Find("AlignBtn/highlight").gameObject.SetActive(AlignFurnitureMovement);
            
            _ctrlPanel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
            _ctrlPanel.Find("RemoveMeg").gameObject.SetActive(false);
        });
        
        // hide all unnece buttons for wall object
        _ctrlPanel.Find("LockHeightBtn").gameObject.SetActive(Furniture.SelectedFurniture is WallObject);
        // Wall objects get the height lock and no 45° turn buttons, because their slider sets
        // height, not rotation.
        _ctrlPanel.Find("RoRight45Btn").gameObject.SetActive(!(Furniture.SelectedFurniture is WallObject));
        _ctrlPanel.Find("RoLeft45Btn").gameObject.SetActive(!(Furniture.SelectedFurniture is WallObject));
        
        // Each rebuild starts with the remove action disarmed.
        _ctrlPanel.Find("RemoveBtn/highlight").gameObject.SetActive(false);
        _ctrlPanel.Find("RemoveMeg").gameObject.SetActive(false);
        // Removal takes two taps. The first shows the highlight and the warning message; the
        // second, while the highlight is still on, removes the furniture and hides both views'
        // panels. Any other button on the panel disarms it in between.
        _ctrlPanel.Find("RemoveBtn").GetComponent<Button>().onClick.AddListener(()=>{
            if (_ctrlPanel.Find("RemoveBtn/highlight").gameObject.activeSelf)
            {
                Furniture.SelectedFurniture.Remove();
                _ctrlPanel.gameObject.SetActive(false);
                dlc.dlv.FurnitureControlPanel.gameObject.SetActive(false);
            }
            else
            {
                _ctrlPanel.Find("RemoveBtn/highlight").gameObject.SetActive(true);
                _ctrlPanel.Find("RemoveMeg").gameObject.SetActive(true);
            }
        });
        
        // Setup is done, so the rotation listener starts reacting. The visibility lines after it
        // then apply the lock state, overriding the turn-button settings made above for locked
        // items.
        firststuck = true;
        _ctrlPanel.Find("RoRight45Btn").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock && !(Furniture.SelectedFurniture is WallObject));
        _ctrlPanel.Find("RoLeft45Btn").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock && !(Furniture.SelectedFurniture is WallObject));
        _ctrlPanel.Find("RoSlider").gameObject.SetActive(!Furniture.SelectedFurniture.IsLock);
        dv.PopupMenu_Furniture_Full.Find("BG/ReplaceBtn/dim").gameObject.SetActive(Furniture.SelectedFurniture.IsLock);

      
        // Shown last, after every control has been wired.
        _ctrlPanel.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Sets the style title from the current scroll panel and moves the mirrored scroll only when
    /// its panel differs, which avoids a redundant `GoToPanel`. The panel index must be 0–6 to fit
    /// the name array.
    /// </summary>
    public void UpdateStyleSlide(bool byOwnUI = true)
    {
        string[] stylename = new string[] {"清水樓","中式風格","北歐風","工業風","日式設計","現代風","美式"};
        dv.StyleBottom.Find("Title").GetComponent<Text>().text = stylename[dv.StyleScroll.CurrentPanel];
        if (dv.StyleScroll.CurrentPanel != dlc.dlv.StyleScroll.CurrentPanel)
        {
            dlc.dlv.StyleScroll.GoToPanel(dv.StyleScroll.CurrentPanel);
        }
    }
    
    /// <summary>
    /// Applies a style to the whole flat. The index comes from `fromLandUI` when it is zero or
    /// more, and from the style scroll otherwise. When `isPre` is true the method only paints and
    /// does not move on to step 1.
    /// </summary>
    public void ApplyStyle(int fromLandUI = -1, bool isPre = false)
    {
        int i;
        string[] stylename;
        string[] token;
        if (fromLandUI >= 0)
        {
            i = fromLandUI;
        }
        else
        {
            i = dv.StyleScroll.CurrentPanel;
        }

        // Style 0 restores the original material on every wall and floor of every room, then
        // returns without reading any style data.
        if (i == 0)
        {
            foreach (Room _room in CurrentFlat.GetRooms())
            {
                foreach (var _wall in _room.GetWallList())
                {
                    _wall.ApplyOriginMaterial();
                }

                foreach (var _floor in _room.GetFloorList())
                {
                    _floor.ApplyOriginMaterial();
                }
            }
            if (!isPre) ToStep(1, -1, true);
            return;
        }
        
        stylename = new string[]{"DefaultStyle", "Chinese", "Nordic", "Industrial","Japanese","Modern","American"};
        foreach (MaterialData _md in GetComponent<MainController>().GetMaterialsData())
        {
            // Names are split on '_' and need at least four parts. Part 0 must contain the style
            // key, part 2 names the room type and part 3 is "floor" or "wall". For example,
            // "Nordic_01_Kitchen_wall" paints every wall of rooms whose type reads "kitchen",
            // compared case-insensitively. Names with other part-3 values are ignored.
            token = _md.TextureName.Split('_');
            if (token.Length >= 4 && token[0].Contains(stylename[i]))
            {
                if (token[3] == "floor")
                {
                    List<Floor> _floors = new List<Floor>();
                    foreach (Room _room in CurrentFlat.GetRooms())
                    {
                        if (_room.RoomType.ToString().ToLower().Equals(token[2].ToLower()))
                        {
                            foreach (var _floor in _room.GetFloorList())
                            {
                                _floors.Add(_floor);
                            }
                        }
                        else if(token[2].ToLower().Equals("badroom")
                                && _room.RoomType.ToString().ToLower().Equals("bedroom"))
                        {
                            foreach (var _floor in _room.GetFloorList())
                            {
                                _floors.Add(_floor);
                            }
                        }
                    }

                    // All matching floors from every room are painted through one coroutine
                    // started on the first floor. When no room matches, an error is logged and the
                    // loop moves on to the next material.
                    if (_floors.Count > 0)
                    {
                        StartCoroutine(_floors[0].PaintMaterial(_md, _floors));
                    }
                    else
                    {
                        Debug.LogError("cant apply - " + _md.TextureName);
                    }
                }
                else if (token[3] == "wall")
                {
                    List<Wall> _walls = new List<Wall>();
                    foreach (Room _room in CurrentFlat.GetRooms())
                    {
                        if (_room.RoomType.ToString().ToLower().Equals(token[2].ToLower()))
                        {
                            foreach (var _wall in _room.GetWallList())
                            {
                                _walls.Add(_wall);
                            }
                        }
                        else if(token[2].ToLower().Equals("badroom")
                                && _room.RoomType.ToString().ToLower().Equals("bedroom"))
                        {
                            foreach (var _wall in _room.GetWallList())
                            {
                                _walls.Add(_wall);
                            }
                        }

                    }

                    if (_walls.Count > 0)
                    {
                        StartCoroutine(_walls[0].PaintMaterial(_md, _walls));
                    }
                    else
                    {
                        Debug.LogError("cant apply - " + _md.TextureName);
                    }
                }   
            }
        }

        // A second pass does the same for pattern data, which is laid out horizontally. Here the
        // style key may appear anywhere in the name, not only in part 0. Coroutines from both
        // passes are started without waiting, so the method returns before any painting finishes.
        foreach (FloorData _fd in GetComponent<MainController>().GetFloorDataList())
        {
            token = _fd.name.Split('_');
            if (token.Length >= 4 && _fd.name.Contains(stylename[i]))
            {
                if (token[3] == "floor")
                {
                    List<Floor> _floors = new List<Floor>();
                    foreach (Room _room in CurrentFlat.GetRooms())
                    {
                        if (_room.RoomType.ToString().ToLower().Equals(token[2].ToLower()))
                        {
                            foreach (var _floor in _room.GetFloorList())
                            {
                                _floors.Add(_floor);
                            }
                        }
                        else if(token[2].ToLower().Equals("badroom")
                                && _room.RoomType.ToString().ToLower().Equals("bedroom"))
                        {
                            foreach (var _floor in _room.GetFloorList())
                            {
                                _floors.Add(_floor);
                            }
                        }
                    }
                    
                    if (_floors.Count > 0)
                    {
                        StartCoroutine(_floors[0].GourpToGenFloor(_fd, PlaceMethod.parallelHorizontal, _floors));
                    }
                    else
                    {
                        Debug.LogError("cant apply - " + _fd.name);
                    }
                }
                else if (token[3] == "wall")
                {
                    List<Wall> _walls = new List<Wall>();
                    foreach (Room _room in CurrentFlat.GetRooms())
                    {
                        if (_room.RoomType.ToString().ToLower().Equals(token[2].ToLower()))
                        {
                            foreach (var _wall in _room.GetWallList())
                            {
                                _walls.Add(_wall);
                            }
                        }
                        else if(token[2].ToLower().Equals("badroom")
                                && _room.RoomType.ToString().ToLower().Equals("bedroom"))
                        {
                            foreach (var _wall in _room.GetWallList())
                            {
                                _walls.Add(_wall);
                            }
                        }
                    }
                    
                    if (_walls.Count > 0)
                    {
                        StartCoroutine(_walls[0].GourpToGenWallPaper(_fd, PlaceMethod.parallelHorizontal, _walls));
                    }
                    else
                    {
                        Debug.LogError("cant apply - " + _fd.name);
                    }
                }   
            }
        }
        if (!isPre) ToStep(1, -1, true);
    }
    
    /// <summary>
    /// Redraws the step indicator. The current step is highlighted, steps before it get a finish
    /// mark, and a step's left connector lights once that step is reached, in the order Style,
    /// design (LivingRoom), Camera. Any other step leaves the local buttons as they are but still
    /// refreshes the mirror.
    /// </summary>
    void UpdateFlowPanel()
    {
        if (DesignStep == DesignStepEnum.LivingRoom)
        {
            dv.StyleBtn.transform.Find("highlight").gameObject.SetActive(false);
            dv.DesignBtn.transform.Find("highlight").gameObject.SetActive(true);
            dv.CameraBtn.transform.Find("highlight").gameObject.SetActive(false);
            
            dv.StyleBtn.transform.Find("finish").gameObject.SetActive(true);
            dv.DesignBtn.transform.Find("finish").gameObject.SetActive(false);
            dv.CameraBtn.transform.Find("finish").gameObject.SetActive(false);
            
            dv.DesignBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(true);
            dv.CameraBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(false);
        }
        else if (DesignStep == DesignStepEnum.Camera)
        {
            dv.StyleBtn.transform.Find("highlight").gameObject.SetActive(false);
            dv.DesignBtn.transform.Find("highlight").gameObject.SetActive(false);
            dv.CameraBtn.transform.Find("highlight").gameObject.SetActive(true);
            
            dv.StyleBtn.transform.Find("finish").gameObject.SetActive(true);
            dv.DesignBtn.transform.Find("finish").gameObject.SetActive(true);
            dv.CameraBtn.transform.Find("finish").gameObject.SetActive(false);
            
            dv.DesignBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(true);
            dv.CameraBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(true);
        }
        else if (DesignStep == DesignStepEnum.Style)
        {
            dv.StyleBtn.transform.Find("highlight").gameObject.SetActive(true);
            dv.DesignBtn.transform.Find("highlight").gameObject.SetActive(false);
            dv.CameraBtn.transform.Find("highlight").gameObject.SetActive(false);
            
            dv.StyleBtn.transform.Find("finish").gameObject.SetActive(false);
            dv.DesignBtn.transform.Find("finish").gameObject.SetActive(false);
            dv.CameraBtn.transform.Find("finish").gameObject.SetActive(false);
            
            dv.DesignBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(false);
            dv.CameraBtn.transform.Find("ConnectLeft/highlight").gameObject.SetActive(false);
        }

        dlc.UpdateFlowPanel();
    }

    /// <summary>
    /// Each window in the model must have a child named "WindowGizmo".
    /// </summary>
    public void ShowWindowGizmo(bool show)
    {
        foreach (Window _w in ((DesignModel)_myData).WindowList)
        {
            _w.transform.Find("WindowGizmo").gameObject.SetActive(show);
        }
    }
    
    /// <summary>
    /// Each door in the model must have a child named "DoorGizmo".
    /// </summary>
    public void ShowDoorGizmo(bool show)
    {
        foreach (Door _d in ((DesignModel)_myData).DoorList)
        {
            _d.transform.Find("DoorGizmo").gameObject.SetActive(show);
        }
    }
    
    /// <summary>
    /// Rooms without a false ceiling are skipped.
    /// </summary>
    public void ShowFalseCeiling(bool show)
    {
        foreach (Room _r in CurrentFlat.RoomList)
        {
            if (_r.FalseCeilingParent != null)
            {
                _r.FalseCeilingParent.SetActive(show);
            }
        }
    }
    
    /// <summary>
    /// Builds the window picker only once: content that already has children means it was built
    /// before, so the method returns. It creates one button per window model under Resources, each
    /// named after its model and showing the icon of the same name from the Icon folder.
    /// </summary>
    public void UpdateWindowCat()
    {
        if (dv.WindowScroll.Find("BtnScroll/Viewport/Content").childCount > 0)
            return;
        
        GameObject _firstBtn = null;
        
        // remove previous cat
        foreach (Transform _cat in dv.WindowScroll.Find("BtnScroll/Viewport/Content"))
        {
            Destroy(_cat.gameObject);
        }

        GameObject[] us = Resources.LoadAll<GameObject>("Prefabs/3DModels/Window/Model");
                
        for (int j = 0; j < us.Length; j++)
        {
            GameObject _furnitureBtn = Instantiate(((DesignModel)_myData).FurnitureBtn, dv.WindowScroll.Find("BtnScroll/Viewport/Content"));
            // The furniture behaviour is removed from the clone, so it acts as a plain button that
            // uses only the prefab's layout.
            Destroy(_furnitureBtn.GetComponent<FurnitureBtn>());
            _furnitureBtn.name = us[j].name;
            _furnitureBtn.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/3DModels/Window/Icon/" + us[j].name);

            // Clicking clears every highlight in the list and marks this button. When a window is
            // selected, it also clears the picker highlight and changes that window's type by
            // passing the button (model) name.
            _furnitureBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform device in dv.WindowScroll.Find("BtnScroll/Viewport/Content"))
                {
                    device.transform.Find("highlight").gameObject.SetActive(false);
                }
                _furnitureBtn.transform.Find("highlight").gameObject.SetActive(true);
                if (Window.SelectedWindow != null)
                {
                    SetWindowScrollHighlight(false);
                    Window.SelectedWindow.UpdateWindowType(_furnitureBtn.name);
                }
            });

            if (_firstBtn == null)
            {
                _firstBtn = _furnitureBtn;
            }
        }
        
        // Adds the touch marker to every rect in the list, including inactive ones and the content
        // object itself.
        foreach (RectTransform rt in dv.WindowScroll.Find("BtnScroll/Viewport/Content").GetComponentsInChildren<RectTransform>(true))
        {
            rt.transform.gameObject.AddComponent<ITouchableUI>();
        }

        // The mirrored view builds its own list after this one.
        dlc.UpdateWindowCat();
    }
    
    /// <summary>
    /// Same one-time build as the window picker, using the door models and icons and acting on the
    /// selected door.
    /// </summary>
    public void UpdateDoorCat()
    {
        if (dv.DoorScroll.Find("BtnScroll/Viewport/Content").childCount > 0)
            return;
        
        GameObject _firstBtn = null;
        
        // remove previous cat
        foreach (Transform _cat in dv.DoorScroll.Find("BtnScroll/Viewport/Content"))
        {
            Destroy(_cat.gameObject);
        }
        
        GameObject[] us = Resources.LoadAll<GameObject>("Prefabs/3DModels/Door/Model");
                
        for (int j = 0; j < us.Length; j++)
        {
            GameObject _furnitureBtn = Instantiate(((DesignModel)_myData).FurnitureBtn, dv.DoorScroll.Find("BtnScroll/Viewport/Content"));
            Destroy(_furnitureBtn.GetComponent<FurnitureBtn>());
            _furnitureBtn.name = us[j].name;
            _furnitureBtn.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/3DModels/Door/Icon/" + us[j].name);

            // Clicking clears every highlight in the list and marks this button. When a door is
            // selected, it also clears the picker highlight and passes the model name to that
            // door's type update.
            _furnitureBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                foreach (Transform device in dv.DoorScroll.Find("BtnScroll/Viewport/Content"))
                {
                    device.transform.Find("highlight").gameObject.SetActive(false);
                }
                _furnitureBtn.transform.Find("highlight").gameObject.SetActive(true);
                if (Door.SelectedDoor != null)
                {
                    SetDoorScrollHighlight(false);
                    Door.SelectedDoor.UpdateWindowType(_furnitureBtn.name);
                }
            });

            if (_firstBtn == null)
            {
                _firstBtn = _furnitureBtn;
            }
        }
        
        foreach (RectTransform rt in dv.DoorScroll.Find("BtnScroll/Viewport/Content").GetComponentsInChildren<RectTransform>(true))
        {
            rt.transform.gameObject.AddComponent<ITouchableUI>();
        }

        // The mirrored view builds its own door list afterwards.
        dlc.UpdateDoorCat();
    }
}
