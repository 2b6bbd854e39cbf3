/*
 * Holds the cameras of a design view and keeps the on-screen camera list, the preview and the
 * scene objects in step with them. Cameras are rebuilt from saved JSON, generated per room by
 * raycasting against that room's walls, or added by hand. Each one is instantiated under a shared
 * CamGroup transform and recorded in CameraList. UpdateCameraList rebuilds the buttons from that
 * list and, when handed a camera, calls SelectCamera, which renders only that camera and rebinds
 * the sliders and remote controllers to it. Size, FOV, fullscreen, selection, list and clear
 * operations are forwarded to a SetCamera_LandscapeSubController on the same GameObject, and
 * OnActive refreshes the list and rebuilds the top-down orthographic camera.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.CameraControl;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class SetCameraSubController : SubController
{
    /// <summary>
    /// View object holding every UI element touched here; Start fills it by casting the base
    /// class's MyView, and nearly every method reads it.
    /// </summary>
    public DesignView dv;
    /// <summary>
    /// Model that supplies the prefabs: RoomCamera, Room360Camera, TopCamera, CamBtn_perfab,
    /// AddCamBtn and EmptySlot.
    /// </summary>
    private SetCameraModel scm;
    /// <summary>
    /// Every camera created by this controller, in button order. Index 0 is what gets selected
    /// after generation, loading or removal.
    /// </summary>
    private List<RoomCamera> CameraList = new List<RoomCamera>();
    /// <summary>
    /// Target of the FOV, size and fullscreen operations; only SelectCamera assigns it here.
    /// </summary>
    public RoomCamera SelectedCam;
    /// <summary>
    /// Parent transform of all room camera objects. SelectCamera walks its children and matches
    /// them by GameObject name.
    /// </summary>
    public Transform CamGroup;
    /// <summary>
    /// Orthographic camera built by CreateTopCam and used by TakeTopViewPhoto.
    /// </summary>
    public Camera TopCam;
    /// <summary>
    /// Looked up with GetComponent on every access, so the landscape controller must sit on the
    /// same GameObject as this one.
    /// </summary>
    public SetCamera_LandscapeSubController sclm => GetComponent<SetCamera_LandscapeSubController>();



    private void Start()
    {
        // Both casts expect the base SubController to have been given a DesignView and a
        // SetCameraModel; any other type throws here.
        dv = (DesignView)MyView;
        scm = (SetCameraModel)_myData;
    }

    /// <summary>
    /// クリエイター画面に表示しているカメラ情報の削除
    /// </summary>
    public void ClearData()
    {
        // Tears down everything this controller owns: list buttons, the top camera, every room
        // camera and the landscape side. An empty CameraList makes the next UpdateCameraList
        // regenerate cameras from the rooms.
        foreach (Transform item in dv.CameraScrollContent)
        {
            Destroy(item.gameObject);
        }
        if (TopCam)
        {
            Destroy(TopCam.gameObject);
        }
        foreach (RoomCamera cam in CameraList)
        {
            Destroy(cam.gameObject);
        }
        // Destroy only takes effect at the end of the frame, so clearing the list here is what
        // stops later calls from reaching the dying cameras.
        CameraList.Clear();
        sclm.ClearData();
    }

    /// <summary>
    /// 現在のカメラリストの取得
    /// </summary>
    /// <returns></returns>
    public List<RoomCamera> GetCameraList()
    {
        // Returns the live list, so callers that add or remove entries change this controller's
        // own state.
        return CameraList;
    }

    /// <summary>
    /// セーブデータからカメラを生成
    /// </summary>
    /// <param name="data"></param>
    public void CreateRoomsCam(JSONNode data)
    {
        Debug.LogError(data);
        // Null save data falls back to generating cameras from room geometry, which also builds
        // the button list and selection.
        if (data == null)
        {
            Debug.LogError("NO Camera save Data, may old version save or something ERROR");
            CreateRoomsCam();
            return;
        }
            // データ整理用のオブジェクト生成
            if (CamGroup == null)
        {
            // An existing object named CamGroup is reused, so repeated loads parent cameras under
            // the same group instead of creating new ones.
            if (GameObject.Find("CamGroup"))
            {
                CamGroup = GameObject.Find("CamGroup").transform;
            }
            else
            {
                CamGroup = new GameObject("CamGroup").transform;
            }
        }
        // Each array element becomes one normal (non-360) camera. Expected keys are Name; Position
        // x/y/z; Rotation x/y/z for the rig and xin/yin/zin for the inner Camera; Fov, Height and
        // Width, all as numeric strings.
        foreach (JSONObject item in data.AsArray)
        {
            GameObject obj = Instantiate(scm.RoomCamera, CamGroup);
            obj.AddComponent<CameraNormal>();
            RoomCamera cam = obj.GetComponent<RoomCamera>();
            cam.CamName = item["Name"];

            obj.transform.position = new Vector3(float.Parse(item["Position"]["x"]), float.Parse(item["Position"]["y"]), float.Parse(item["Position"]["z"]));
            obj.transform.rotation = Quaternion.Euler(float.Parse(item["Rotation"]["x"]), float.Parse(item["Rotation"]["y"]), float.Parse(item["Rotation"]["z"]));
            // The inner Camera gets its own world rotation after the rig is rotated, so the saved
            // xin/yin/zin values are absolute rather than relative to the rig.
            obj.GetComponentInChildren<Camera>().transform.rotation = Quaternion.Euler(float.Parse(item["Rotation"]["xin"]), float.Parse(item["Rotation"]["yin"]), float.Parse(item["Rotation"]["zin"]));
            // The saved Fov is applied as the physical focal length, the same way SetCameraFOV
            // applies it.
            obj.GetComponentInChildren<Camera>().focalLength = float.Parse(item["Fov"]);
            // Fov, Height and Width go through int.Parse, so they must be integer strings; a value
            // such as "35.5" throws even though float.Parse above accepts it.
            cam.Fov = int.Parse(item["Fov"]);
            cam.Height = int.Parse(item["Height"]);
            cam.Width = int.Parse(item["Width"]);
            cam.Is360 = false;
            CameraList.Add(cam);
        }
        // Hides the add panel, then rebuilds the buttons and selects the first camera in the list.
        SetCreateCamPanel(false);
        UpdateCameraList(CameraList[0]);
    }

    /// <summary>
    /// Roomオブジェクトに写っているオブジェクト一覧からカメラ自動生成
    /// </summary>
    public void CreateRoomsCam()
    {
        // データ整理用のオブジェクト生成
        if (CamGroup == null)
        {
            if (GameObject.Find("CamGroup"))
            {
                CamGroup = GameObject.Find("CamGroup").transform;
            }
            else
            {
                CamGroup = new GameObject("CamGroup").transform;
            }
        }

        // Adds one camera per room of the current flat. Its position and aim depend on the area of
        // the room's first floor piece.
        foreach (Room item in GetComponent<DesignController>().CurrentFlat.RoomList)
        {
            string charCode = GetCameraAlphabets(CameraList.Count);
            GameObject obj = Instantiate(scm.RoomCamera, CamGroup);
            obj.AddComponent<CameraNormal>();
            RoomCamera roomCam = obj.GetComponent<RoomCamera>();
            CameraList.Add(roomCam);
            roomCam.CamName = item.RoomName;
            //区域・番号ルール追加
            int roomNo = 0;
            // Takes the first run of digits in RoomName; a name with no digits fails TryParse and
            // leaves roomNo at 0. For example, "Bedroom2" gives 2, so the suffix comes from
            // GetIntToAlphabets(1).
            int.TryParse(System.Text.RegularExpressions.Regex.Match(item.RoomName, @"\d+").Value, out roomNo);

            // Room numbers 0 and 1 both map to suffix index 0, so an unnumbered room and room 1
            // get the same suffix.
            if (roomNo == 0)
            {
                roomCam.CamName = item.TypeName + AppConfig.GetIntToAlphabets(0);
            }
            else
            {
                roomCam.CamName = item.TypeName + AppConfig.GetIntToAlphabets(roomNo - 1);
            }

            // DivisionA projects keep the TypeName-based name set above; every other option
            // overwrites it with the RoomType enum name plus the same suffix.
            if (GetComponent<WebGLLoader>().ProjectOption!=Anchors.OptionType.DivisionA)
            {
                if (roomNo == 0)
                {
                    roomCam.CamName = item.RoomType.ToString() + AppConfig.GetIntToAlphabets(0);
                }
                else
                {
                    roomCam.CamName = item.RoomType.ToString() + AppConfig.GetIntToAlphabets(roomNo - 1);
                }
            }

            // 床面積に応じて最適な配置を選択
            // 配置場所に用いるリストの生成
            List<LinedWalls> linedWalls = FurniturePlaceDesigner.GenLinedWall(item);
            Debug.Log(item.RoomName);
            // Scratch object used only to compute a look-at rotation; it is destroyed at the end
            // of this room's iteration.
            GameObject checker = new GameObject("ref");
            // Three placement strategies are picked by the first floor piece's Area: below 2,
            // below 3, and anything else.
            if (item.GetFloorList()[0].Area < 2)// 超狭い場合
            {
                // Scans the first door-wall group for a wall whose ByObject name has "2" as its
                // third '_'-separated part; for example, "x_y_2" matches. If no wall matches, the
                // camera keeps its prefab position.
                foreach (Wall wall in FurniturePlaceDesigner.GetDoorWall(linedWalls)[0].Walllist)
                {
                    // ドア側の壁決定
                    if (wall.ByObject.name.Split('_').Length > 2 && wall.ByObject.name.Split('_')[2] == "2")
                    {
                        // The rig stands on that wall's wallRef at ground level (y 0); height is
                        // carried by the inner Camera's local offset.
                        Vector3 camPoint = new Vector3(wall.wallRef.transform.position.x, 0, wall.wallRef.transform.position.z);
                        roomCam.transform.position = camPoint;
                        // Inner camera height is 0.2 below the ceiling object's world y.
                        roomCam.GetComponentInChildren<Camera>().transform.localPosition = new Vector3(0, item.GetCeilingList()[0].ByObject.transform.position.y-0.2f, 0);
                        checker.transform.position = roomCam.GetComponentInChildren<Camera>().transform.position;
                        checker.transform.LookAt(item.CenterPoint);
                        // The look rotation is split: yaw goes on the rig and pitch on the inner
                        // Camera, so dragging the rig never tilts it.
                        roomCam.transform.rotation = Quaternion.Euler(0, checker.transform.rotation.eulerAngles.y, 0);
                        roomCam.GetComponentInChildren<Camera>().transform.rotation = Quaternion.Euler(checker.transform.rotation.eulerAngles.x, 0, 0);
                        // Re-reading the local rotation and keeping only its x zeroes any local
                        // yaw or roll left over from setting the world rotation.
                        roomCam.GetComponentInChildren<Camera>().transform.localRotation = Quaternion.Euler(roomCam.GetComponentInChildren<Camera>().transform.localRotation.eulerAngles.x, 0, 0);
                        break;
                    }
                }
            }
            else if (item.GetFloorList()[0].Area < 3) // 6畳未満
            {
                foreach (Wall wall in FurniturePlaceDesigner.GetDoorWall(linedWalls)[0].Walllist)
                {
                    // ドア側の壁決定
                    if (wall.ByObject.name.Split('_').Length > 2 && wall.ByObject.name.Split('_')[2] == "2")
                    {
                        Vector3 camPoint = new Vector3(wall.wallRef.transform.position.x, 0, wall.wallRef.transform.position.z);
                        roomCam.transform.position = camPoint;
                        // Mid-size rooms put the camera lower: ceiling y divided by 1.7. For
                        // example, a 2.4 ceiling gives about 1.41. The pitch toward the centre is
                        // also halved below.
                        roomCam.GetComponentInChildren<Camera>().transform.localPosition = new Vector3(0, item.GetCeilingList()[0].ByObject.transform.position.y / 1.7f, 0);
                        checker.transform.position = roomCam.GetComponentInChildren<Camera>().transform.position;
                        checker.transform.LookAt(item.CenterPoint);
                        roomCam.transform.rotation = Quaternion.Euler(0, checker.transform.rotation.eulerAngles.y, 0);
                        roomCam.GetComponentInChildren<Camera>().transform.rotation = Quaternion.Euler(checker.transform.rotation.eulerAngles.x / 2, 0, 0);
                        roomCam.GetComponentInChildren<Camera>().transform.localRotation = Quaternion.Euler(roomCam.GetComponentInChildren<Camera>().transform.localRotation.eulerAngles.x, 0, 0);
                        break;
                    }
                }
            }
            else// 6畳以上
            {
                float distanceA = 0.0f;
                // Raycastを当てる為のレイヤーを格納するint
                int layerA = (1 << 10);
                RaycastHit rh;
                // 窓側の壁から向かいの壁までの距離を測る
                List<LinedWalls> windowWalls = FurniturePlaceDesigner.GetWindowWall(linedWalls);
                // For each window-wall group, the first "_2" wall fires one ray along its hit
                // normal across the room. The farthest hit is kept as distanceA and windowPoint.
                if (windowWalls.Count != 0)
                {
                    Vector3 windowPoint = Vector3.zero;
                    foreach (LinedWalls lined in windowWalls)
                    {
                        foreach (Wall wall in lined.Walllist)
                        {
                            if (wall.ByObject.name.Split('_').Length > 2 && wall.ByObject.name.Split('_')[2] == "2")
                            {
                                if (Physics.Raycast(wall.ByObject.transform.position, wall.HitData.normal, out rh, Mathf.Infinity, layerA) && rh.distance > distanceA)
                                {
                                    distanceA = rh.distance;
                                    windowPoint = rh.point;
                                }
                                // The loop stops after the first matching wall in each group
                                // whether or not its ray hit.
                                break;
                            }
                        }
                    }

                    // 十分な奥行きがあれば窓の向かい側から部屋の中心へ向ける
                    if (distanceA >= 3)
                    {
                        GameObject tester = new GameObject("tester - " + item.RoomName);
                        tester.transform.position = windowPoint;
                        Vector3 windowCamPoint = new Vector3(tester.transform.position.x, 0, tester.transform.position.z);
                        roomCam.transform.position = windowCamPoint;
                        GameObject lookRef = new GameObject("ref");
                        lookRef.transform.position = roomCam.GetComponentInChildren<Camera>().transform.position;
                        lookRef.transform.LookAt(item.CenterPoint);
                        roomCam.transform.rotation = Quaternion.Euler(0, lookRef.transform.rotation.eulerAngles.y, 0);
                        roomCam.GetComponentInChildren<Camera>().transform.rotation = Quaternion.Euler(lookRef.transform.rotation.eulerAngles.x / 2, 0, 0);
                        roomCam.GetComponentInChildren<Camera>().transform.localRotation = Quaternion.Euler(roomCam.GetComponentInChildren<Camera>().transform.localRotation.eulerAngles.x, 0, 0);
                        Destroy(lookRef);
                        continue;
                    }
                }

                Debug.LogError("ref");
                // Probe placed at the room centre, 0.2 above the ground, and spun in yaw to sweep
                // the walls.
                GameObject go = new GameObject("ref - " + item.RoomName);
                go.transform.position = new Vector3(item.CenterPoint.transform.position.x, 0.2f, item.CenterPoint.transform.position.z);
                go.transform.rotation = Quaternion.Euler(0, 0, 0);
                Vector3 useReverse = Vector3.zero;
                float backReverse = 0.0f;
                // First sweep, 360 one-degree steps. A hit counts only if it is one of this room's
                // walls and is farther than the best so far, including any window distance left
                // from above. A second ray from the hit along the wall normal must meet another
                // room wall at least 2 away. The free width across that opposite point must also
                // reach 3. The best qualifying hit becomes useReverse.
                for (int i = 0; i < 360; i++)
                {
                    go.transform.rotation = Quaternion.Euler(0, backReverse, 0);
                    if (Physics.Raycast(go.transform.position, go.transform.forward, out rh, Mathf.Infinity, layerA))
                    {
                        foreach (Wall wall in item.GetWallList())
                        {
                            if (wall.ByObject == rh.transform.gameObject)
                            {
                                // 再度探索をしたときの壁判定、法線方向に横の長さが無いか見る
                                if (!(rh.distance > distanceA) || !Physics.Raycast(rh.point, rh.normal, out RaycastHit rh2, Mathf.Infinity, layerA))
                                {
                                    break;
                                }
                                bool totalJudgment = false;
                                foreach (Wall wall2 in item.GetWallList())
                                {
                                    if (wall2.ByObject == rh2.transform.gameObject && rh2.distance >= 2) // ここまで来たら同じ壁の面にはならない
                                    {
                                        GameObject checker2 = new GameObject("checker");
                                        checker2.transform.position = rh.point;
                                        //正面ベクトルを取って、面にしたいからx,z可視方向を取る
                                        checker2.transform.forward = rh.normal;
                                        // Translate works in the object's own space, and
                                        // InverseTransformDirection(forward) is local (0,0,1), so
                                        // this moves the checker 0.1 along the wall normal, off
                                        // the surface, before the side rays are cast.
                                        checker2.transform.Translate(checker2.transform.InverseTransformDirection(checker2.transform.forward) * 0.1f);
                                        float checker3dis = 0;

                                        // Rays to the right and left along the wall add up their
                                        // distances to this room's walls only. For example, 1.8
                                        // plus 1.4 gives 3.2, which passes the threshold of 3.
                                        if (Physics.Raycast(checker2.transform.position, checker2.transform.right, out rh2, Mathf.Infinity, layerA))
                                        {
                                            foreach (Wall wall3 in item.GetWallList())
                                            {
                                                if (wall3.ByObject == rh2.transform.gameObject)
                                                {
                                                    checker3dis += rh2.distance;
                                                    break;
                                                }
                                            }
                                        }

                                        if (Physics.Raycast(checker2.transform.position, -checker2.transform.right, out rh2,
                                                Mathf.Infinity, layerA))
                                        {
                                            foreach (Wall wall3 in item.GetWallList())
                                            {
                                                if (wall3.ByObject == rh2.transform.gameObject)
                                                {
                                                    checker3dis += rh2.distance;
                                                    break;
                                                }
                                            }
                                        }
                                        Destroy(checker2);
                                        if (checker3dis >= 3)
                                        {
                                            totalJudgment = true;
                                            break;
                                        }
                                    }
                                }
                                if (totalJudgment)
                                {
                                    distanceA = rh.distance;
                                    useReverse = rh.point;
                                    break;
                                }
                            }
                        }
                    }

                    backReverse++;
                }
                // The camera stands on the chosen wall point at ground level. If nothing
                // qualified, useReverse is still Vector3.zero and the camera goes to the world
                // origin.
                go.transform.position = useReverse;
                Vector3 camPoint = new Vector3(go.transform.position.x, 0, go.transform.position.z);
                roomCam.transform.position = camPoint;

                // カメラ位置からもう一度探索して向ける先を決める
                distanceA = 0.0f;
                backReverse = 0f;
                go.transform.rotation = Quaternion.Euler(0, 0, 0);
                for (int i = 0; i < 360; i++)
                {
                    go.transform.rotation = Quaternion.Euler(0, backReverse, 0);
                    if (Physics.Raycast(go.transform.position, go.transform.forward, out rh, Mathf.Infinity, layerA))
                    {
                        foreach (Wall wall in item.GetWallList())
                        {
                            if (wall.ByObject == rh.transform.gameObject)
                            {
                                // 再度探索をしたときの壁判定、法線方向に横の長さが無いか見る
                                if (!(rh.distance > distanceA) || !Physics.Raycast(rh.point, rh.normal, out RaycastHit rh2, Mathf.Infinity, layerA))
                                {
                                    break;
                                }
                                bool totalJudgment = false;
                                foreach (Wall wall2 in item.GetWallList())
                                {
                                    if (wall2.ByObject == rh2.transform.gameObject && rh2.distance >= 1.5f)
                                    {
                                        GameObject checker2 = new GameObject("checker");
                                        checker2.transform.position = rh.point;
                                        //正面ベクトルを取って、面にしたいからx,z可視方向を取る
                                        checker2.transform.forward = rh.normal;
                                        checker2.transform.Translate(checker2.transform.InverseTransformDirection(checker2.transform.forward) * 0.1f);
                                        float checker3dis = 0;

                                        if (Physics.Raycast(checker2.transform.position, checker2.transform.right, out rh2, Mathf.Infinity, layerA))
                                        {
                                            foreach (Wall wall3 in item.GetWallList())
                                            {
                                                if (wall3.ByObject == rh2.transform.gameObject)
                                                {
                                                    checker3dis += rh2.distance;
                                                    break;
                                                }
                                            }
                                        }

                                        if (Physics.Raycast(checker2.transform.position, -checker2.transform.right, out rh2,
                                                Mathf.Infinity, layerA))
                                        {
                                            foreach (Wall wall3 in item.GetWallList())
                                            {
                                                if (wall3.ByObject == rh2.transform.gameObject)
                                                {
                                                    checker3dis += rh2.distance;
                                                    break;
                                                }
                                            }
                                        }
                                        Destroy(checker2);
                                        if (checker3dis >= 2)
                                        {
                                            totalJudgment = true;
                                            break;
                                        }
                                    }
                                }
                                if (totalJudgment)
                                {
                                    distanceA = rh.distance;
                                    useReverse = rh.point;
                                    break;
                                }
                            }
                        }
                    }

                    backReverse++;
                }

                Vector3 firstPoint = go.transform.position;
                go.transform.position = useReverse;
                GameObject go2 = new GameObject("ref");
                go2.transform.position = roomCam.GetComponentInChildren<Camera>().transform.position;
                // データの軸線・カメラの角度調整
                if (go.transform.position == firstPoint)
                {
                    go2.transform.LookAt(item.CenterPoint);
                    roomCam.transform.rotation = Quaternion.Euler(0, go2.transform.rotation.eulerAngles.y, 0);
                    roomCam.GetComponentInChildren<Camera>().transform.rotation = Quaternion.Euler(go2.transform.rotation.eulerAngles.x / 2, 0, 0);
                    roomCam.GetComponentInChildren<Camera>().transform.localRotation = Quaternion.Euler(roomCam.GetComponentInChildren<Camera>().transform.localRotation.eulerAngles.x, 0, 0);
                }
                else
                {
                    go2.transform.LookAt(go.transform);
                    roomCam.transform.rotation = Quaternion.Euler(0, go2.transform.rotation.eulerAngles.y,0);
                    roomCam.GetComponentInChildren<Camera>().transform.rotation = Quaternion.Euler(go2.transform.rotation.eulerAngles.x, 0, 0);
                    roomCam.GetComponentInChildren<Camera>().transform.localRotation = Quaternion.Euler(roomCam.GetComponentInChildren<Camera>().transform.localRotation.eulerAngles.x,0, 0);
                }
                Destroy(go2);
            }

            Destroy(checker);
        }

        SetCreateCamPanel(false);
        UpdateCameraList(CameraList[0]);
    }

    /// <summary>
    /// 手動でカメラの生成
    /// </summary>
    /// <param name="is360"></param>
    public void CreateCam(bool is360=false)
    {
        if (CamGroup == null)
        {
            if (GameObject.Find("CamGroup"))
            {
                CamGroup = GameObject.Find("CamGroup").transform;
            }
            else
            {
                CamGroup = new GameObject("CamGroup").transform;
            }
        }
        // The name is the next letter after the current count; with two cameras this gives "C",
        // unless a list button already shows that letter.
        string alphabets = GetCameraAlphabets(CameraList.Count);
        GameObject obj;
        // 360 cameras use their own prefab and a Camera360 component; the others get CameraNormal.
        // Is360 is recorded so the list and selection can treat them differently.
        if (is360)
        {
            obj = Instantiate(scm.Room360Camera, CamGroup);
            obj.AddComponent<Camera360>();
        }
        else
        {
            obj = Instantiate(scm.RoomCamera, CamGroup);
            obj.AddComponent<CameraNormal>();
        }

        RoomCamera cam = obj.GetComponent<RoomCamera>();
        cam.CamName = alphabets;
        cam.Is360 = is360;

        CameraList.Add(cam);
        SetCreateCamPanel(false);
        // The new camera is selected right away, which also sizes its preview through
        // SetCameraSize when it is not 360.
        UpdateCameraList(cam);
    }

    /// <summary>
    /// 視野角の調整
    /// </summary>
    /// <param name="value"></param>
    public void SetCameraFOV(int value)
    {
        // The labels and sliders of the normal and fullscreen panels are kept in step; each slider
        // is written only when its value differs.
        dv.FOVValue.text = value.ToString();
        dv.FOVValue_fullscreen.text = value.ToString();
        if (dv.FOVSlider.value != value)
        {
            dv.FOVSlider.value = value;
        }

        if (dv.FOVSlider_fullscreen.value != value)
        {
            dv.FOVSlider_fullscreen.value = value;
        }

        // The integer is applied as the inner Camera's physical focal length and stored as Fov,
        // which is also what the save data's Fov carries.
        SelectedCam.GetComponentInChildren<Camera>().focalLength = value;
        SelectedCam.Fov = value;

        sclm.SetCameraFOV(value);

    }

    public void SetCameraSize(int width, int height)
    {
        // サイズが大きすぎた時の処理
        if (width > 1920)//HDサイズ
        {
            width = 1920;
        }

        if (height > 1080)
        {
            height = 1080;
        }
            
        if (width < 500)
        {
            width = 500;
        }

        if (height < 500)
        {
            height = 500;
        }
        
        // サイズが大きすぎた時のプレビューピクセルの小ささ対策用
        // 横>縦
        if (width > 1331)//1280+51
        {
            float widOffset = 1331f / width;
            dv.CameraPreview.GetComponent<RectTransform>().sizeDelta =
                new Vector2(1331f, height * widOffset);
        }
        // 縦>横
        else if (height > 557)//506+51
        {
            float heidOffset = 557f / height;
            dv.CameraPreview.GetComponent<RectTransform>().sizeDelta =
                new Vector2(width * heidOffset, 557f);
        }
        // 縦横いい感じ
        else
        {
            dv.CameraPreview.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        }

        //レンダリングターゲットのサイズ調整
        SelectedCam.GetComponentInChildren<Camera>().targetTexture.Release();
        RenderTexture tex = new RenderTexture(width, height, 24);
        tex.wrapMode = TextureWrapMode.Repeat;
        dv.CameraPreview.texture = tex;
        SelectedCam.GetComponentInChildren<Camera>().targetTexture = tex;

        dv.WidthIF.text = width.ToString();
        dv.HeightIF.text = height.ToString();
        SelectedCam.Width = width;
        SelectedCam.Height = height;

        // The same texture object goes to the landscape controller, so both previews show one
        // render.
        sclm.SetCameraSize(width, height, tex);

    }

    public void SetFullScene(bool state)
    {
        if (state)
        {
            // Fullscreen reuses the selected camera's current target texture rather than rendering
            // a new one.
            dv.FullscreenPreviewBroad.GetComponentInChildren<RawImage>().texture =
                SelectedCam.GetComponentInChildren<Camera>().targetTexture;

            // Prevsize.x comes from HeightScaler's height and Prevsize.y from WidthScaler's width.
            // Only Prevsize.y is used.
            Vector2 Prevsize = new Vector2(
                dv.FullscreenPreviewBroad.Find("HeightScaler").GetComponent<RectTransform>().sizeDelta.y,
                dv.FullscreenPreviewBroad.Find("WidthScaler").GetComponent<RectTransform>().sizeDelta.x);
            // The scale maps the camera height onto Prevsize.y. For example, Prevsize.y 900 with a
            // 1920×1080 camera gives 0.833, so the image is 1600×900.
            float widthOffset = Prevsize.y / SelectedCam.Height;
            if (SelectedCam.Height <= SelectedCam.Width)
            {
                Debug.LogError("widthOffset = " + widthOffset.ToString());
                dv.FullscreenPreviewBroad.Find("PreviewImg").GetComponent<RectTransform>().sizeDelta = new Vector2(SelectedCam.Width * widthOffset, Prevsize.y);
            }
            else
            {
                dv.FullscreenPreviewBroad.Find("PreviewImg").GetComponent<RectTransform>().sizeDelta = new Vector2(SelectedCam.Width * widthOffset, Prevsize.y);
            }
            // Joystick and remote controller are pointed at the selected camera's inner Camera so
            // fullscreen input moves it.
            dv.FullscreenPreviewBroad.Find("PreviewImg/Joystick").GetComponent<Joystick>()
                .SetTargetCamera(SelectedCam.transform.GetComponentInChildren<Camera>());
            dv.FullscreenPreviewBroad.GetComponentInChildren<CameraFullscreenRemoteController>().SetTargetCamera(SelectedCam.transform
                .GetComponentInChildren<Camera>());
        }

        // Turning fullscreen off only hides the panel; the texture and controller targets stay as
        // they were.
        dv.FullscreenPreviewBroad.gameObject.SetActive(state);

        sclm.SetFullScene(state);

    }

    public void RemoveCamera()
    {
        // SetDelCamPanel will not open with a single camera, which keeps the list non-empty for
        // the CameraList[0] selection below.
        CameraList.Remove(SelectedCam);
        Destroy(SelectedCam.gameObject);
        SelectCamera(CameraList[0]);
        // Passing null rebuilds the buttons without selecting again, since SelectCamera has just
        // run.
        UpdateCameraList(null);
    }

    /// <summary>
    /// 指定したカメラを選択状態に変更
    /// </summary>
    /// <param name="selectCam"></param>
    public void SelectCamera(RoomCamera selectCam = null)
    {
        // The argument must be a live camera, because the lines below dereference SelectedCam
        // right away.
        SelectedCam = selectCam;

        dv.CameraBottomSelector.Find("layout/PreviewBroad/PreviewImg/CameraControlPanel").GetComponent<CameraRemoteController>()
            .SetTargetCamera(SelectedCam.transform.GetComponentInChildren<Camera>());
        //360の場合プレビュー欄を非表示
        if (SelectedCam.Is360)
        {
            dv.CameraPreview.transform.parent.gameObject.SetActive(false);
            iTween.MoveTo(dv.CameraBottomSelector.gameObject,
                iTween.Hash("position", dv.BottomPivot2.position, "time", 1f));
        }
        else
        {
            dv.CameraPreview.transform.parent.gameObject.SetActive(true);
            iTween.MoveTo(dv.CameraBottomSelector.gameObject,
                iTween.Hash("position", new Vector3(dv.CameraBottomSelector.position.x, 0, dv.CameraBottomSelector.position.z), "time", 1f));
            SetCameraSize(selectCam.Width, selectCam.Height);
        }

        //カメラリストのハイライトの更新
        foreach (Transform item in dv.CameraScrollContent)
        {
            if (item.transform.Find("highlight"))
            {
                if (item.GetComponentInChildren<Text>().text == SelectedCam.name)
                {
                    item.transform.Find("highlight").gameObject.SetActive(true);
                }
                else
                {
                    item.transform.Find("highlight").gameObject.SetActive(false);
                }
            }
        }

        //クリエイター上のカメラの表示非表示、操作可能の更新
        foreach (Transform cam in CamGroup)
        {
            Color32 color;
            bool state;
            if (cam.name == SelectedCam.name)
            {
                color = new Color32(99, 229, 220, 255);
                state = true;

                // Listeners from the previously selected camera are removed first, so the height
                // slider drives only this one. The range and value are set before the new listener
                // is attached, so they do not move the camera.
                dv.HeightSlider.onValueChanged.RemoveAllListeners();
                dv.FOVSlider.value = cam.transform.GetComponentInChildren<Camera>().focalLength;
                dv.HeightSlider.maxValue = 2.7f;
                dv.HeightSlider.minValue = 0.3f;

                dv.HeightSlider.value = cam.transform.GetComponentInChildren<Camera>().transform.position.y;
                // The closure captures this loop's cam and moves its inner Camera's world y to the
                // slider value.
                dv.HeightSlider.onValueChanged.AddListener(delegate(float a)
                {
                    cam.transform.GetComponentInChildren<Camera>().transform.position = new Vector3(cam.transform.GetComponentInChildren<Camera>().transform.position.x, dv.HeightSlider.value, cam.transform.GetComponentInChildren<Camera>().transform.position.z);
                });
            }
            else
            {
                color = new Color32(255, 255, 255, 255);
                state = false;
            }

            cam.transform.Find("Cam/RotationCam").gameObject.SetActive(state);
            cam.transform.Find("Cam/DraggableCam").GetComponent<SpriteRenderer>().color = color;
            cam.transform.GetComponentInChildren<TextMeshProUGUI>().color = color;
            cam.transform.GetComponentInChildren<Camera>().enabled = state;
        }

        //ランドスケープの表示切替え
        sclm.SelectCamera(SelectedCam.name);
    }

    /// <summary>
    /// カメラ追加パネルの表示指定。trueで出現、falseで非表示
    /// </summary>
    /// <param name="state"></param>
    public void SetCreateCamPanel(bool state)
    {
        // Shown means sliding the panel to y 0 with its x and z kept; hidden means sliding it to
        // FunctionConfirmPivot; both take one second.
        if (state)
        {
            iTween.MoveTo(dv.AddCamPanel.gameObject,
                new Vector3(dv.AddCamPanel.position.x, 0, dv.AddCamPanel.position.z), 1f);
        }
        else
        {
            iTween.MoveTo(dv.AddCamPanel.gameObject, dv.FunctionConfirmPivot.position, 1f);
        }
    }

    /// <summary>
    /// カメラ削除パネルの表示指定。trueで出現、falseで非表示
    /// </summary>
    /// <param name="state"></param>
    public void SetDelCamPanel(bool state)
    {
        if (state)
        {
            // Opening is ignored while only one camera exists, so the last camera can never be
            // deleted.
            if (CameraList.Count == 1)
            {
                return;
            }
            // The delete panel's shown position uses the add panel's x and z, so both confirm
            // panels appear in the same place.
            iTween.MoveTo(dv.DelCamPanel.gameObject,
                new Vector3(dv.AddCamPanel.position.x, 0, dv.AddCamPanel.position.z), 1f);
        }
        else
        {
            iTween.MoveTo(dv.DelCamPanel.gameObject, dv.FunctionConfirmPivot.position, 1f);
        }
    }

    /// <summary>
    /// カメラ名からカメラ情報の取得
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public RoomCamera GetRoomCameraByName(string name)
    {
        // Linear search by CamName; with duplicate names the first in list order wins, and an
        // unknown name gives null.
        for (int i = 0; i < CameraList.Count; i++)
        {
            if (CameraList[i].CamName == name)
            {
                return CameraList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// クリエイター上のカメラリストの更新。指定したものが居ればそれを選択状態に
    /// </summary>
    /// <param name="selectCam"></param>
    void UpdateCameraList(RoomCamera selectCam = null)
    {
        // An empty list triggers room-based generation, which ends by calling this method again
        // with the first camera; the top camera is then rebuilt.
        if (CameraList.Count == 0)
        {
            CreateRoomsCam();
            CreateTopCam();
            return;
        }

        foreach (Transform item in dv.CameraScrollContent)
        {
            Destroy(item.gameObject);
        }

        for (int i = 0; i < CameraList.Count; i++)
        {
            GameObject cambtn = Instantiate(scm.CamBtn_perfab, dv.CameraScrollContent);
            // The click handler reads the button's name at click time; that name is set to CamName
            // a few lines below. After selecting, it fires the FOV button.
            cambtn.GetComponent<Button>().onClick.AddListener(delegate
            {
                SelectCamera(GetRoomCameraByName(cambtn.name));
                dv.FOVBtn.onClick.Invoke();
            });

            if (CameraList[i].Is360)
            {
                cambtn.transform.Find("camIcon").gameObject.SetActive(false);
                cambtn.transform.Find("360camIcon").gameObject.SetActive(true);
            }

            if (SelectedCam)
            {
                if (cambtn.GetComponentInChildren<Text>().text == SelectedCam.name)
                {
                    cambtn.transform.Find("highlight").gameObject.SetActive(true);
                }
            }

            cambtn.GetComponentInChildren<Text>().text = CameraList[i].CamName;
            cambtn.name = CameraList[i].CamName;
        }

        // The add button appears only while there are fewer than 10 cameras.
        if (CameraList.Count < 10)
        {
            GameObject addBtn = Instantiate(scm.AddCamBtn, dv.CameraScrollContent);
            addBtn.GetComponent<Button>().onClick.AddListener(delegate { CreateCam(); });
        }

        // Pads the list with placeholders up to five camera entries; for example, 3 cameras give 2
        // empty slots, and 5 or more give none.
        int emptyslot = 5 - CameraList.Count;
        if (emptyslot > 0)
        {
            for (int i = 0; i < emptyslot; i++)
            {
                Instantiate(scm.EmptySlot, dv.CameraScrollContent);
            }
        }

        sclm.UpdateCameraList();
        // Selection happens only when a camera is passed; otherwise the highlight state is left as
        // the prefab gives it.
        if (selectCam != null)
        {
            SelectCamera(selectCam);
        }
    }

    /// <summary>
    /// フロアから平面図用の1真上カメラを生成
    /// </summary>
    public void CreateTopCam()
    {
        // Any previous top camera is destroyed, so at most one exists.
        if (TopCam)
        {
            Destroy(TopCam.gameObject);
        }

        GameObject newTopCam = Instantiate(scm.TopCamera);
        TopCam = newTopCam.GetComponent<Camera>();
        // A default Bounds sits at the world origin with zero size, so the combined box always
        // contains the origin as well as every floor renderer.
        Bounds totalBounds = new Bounds();
        foreach (Room rooms in GetComponent<DesignController>().CurrentFlat.RoomList)
        {
            foreach (Floor floor in rooms.GetFloorList())
            {
                totalBounds.Encapsulate(floor.ByObject.GetComponent<MeshRenderer>().bounds);
            }
        }

        Vector3 extents = totalBounds.extents;
        // The larger horizontal half-extent becomes the orthographic size, which is half the view
        // height. For example, floors spanning 12 by 8 give extents 6 and 4, so the size is 6.
        float maxSize = Mathf.Max(extents.x, extents.z);
        TopCam.orthographicSize = maxSize;
    }

    /// <summary>
    /// 指定したカメラ視点からのトップビューの写真を撮る
    /// </summary>
    /// <param name="roomCamera"></param>
    /// <returns></returns>
    public string TakeTopViewPhoto(RoomCamera roomCamera)
    {
         // 撮影のためカメラグループを一旦表示
        CamGroup.gameObject.SetActive(true);
        // Cameras are matched by CamName here, unlike SelectCamera's GameObject-name match. The
        // match is shown highlighted and every other camera is deactivated, so only it appears in
        // the shot.
        foreach (RoomCamera cam in CameraList)
        {
            if (cam.CamName == roomCamera.CamName)
            {
                cam.transform.Find("Cam/RotationCam").gameObject.SetActive(true);
                cam.transform.Find("Cam/DraggableCam")
                    .GetComponent<SpriteRenderer>().color = new Color32(99, 229, 220, 255);
                cam.transform.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(99, 229, 220, 255);
                cam.gameObject.SetActive(true);
            }
            else
            {
                cam.gameObject.SetActive(false);
            }
        }
         // 撮った後に全部オンにする
        string image = TopCam.GetComponent<CameraNormal>().TakeNormalPhoto(false);
        foreach (RoomCamera cam in CameraList)
        {
            cam.gameObject.SetActive(true);
        }
        // Every camera is turned back on, but CamGroup is left hidden whatever its state was
        // before the call.
        CamGroup.gameObject.SetActive(false);
        return image;
    }

    /// <summary>
    /// カメラの自動生成アルファベットの取得。既存のカメラ名と重複する場合は次の文字にする
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetCameraAlphabets(int index)
    {
        string outString = "";
        // Index 0 gives 'A' and 2 gives 'C'; an index above 25 runs past 'Z' into later
        // characters.
        int ascii = 'A' + index; // maps A-Z -> 65-90
        outString += (char)ascii; // convert from int to char
        foreach (Transform t in dv.CameraScrollContent)
        {
            // Only list entries with a highlight child are compared. If one already shows the
            // candidate letter, the next index is tried, restarting from 0 only when the candidate
            // was exactly 'Z'.
            if (t.transform.Find("highlight") && outString == t.GetComponentInChildren<Text>().text)
            {
                if (ascii != 90) // A-Z
                {
                    return GetCameraAlphabets(index += 1);
                }
                else
                {
                    return GetCameraAlphabets(0);
                }
            }
        }

        return outString;
    }

    /// <summary>
    /// カメラグループのオブジェクトの表示非表示切替
    /// </summary>
    /// <param name="state"></param>
    public void SetCamGroup(bool state)
    {
        // The group is toggled only if it exists; showing it also rebuilds the button list without
        // selecting a camera.
        if (CamGroup)
        {
            CamGroup.gameObject.SetActive(state);
        }
        if (state)
        {
            UpdateCameraList();
        }
    }

    /// <summary>
    /// 現在選択しているカメラ情報の取得
    /// </summary>
    /// <returns></returns>
    public RoomCamera GetSelectedCamera()
    {
        return SelectedCam;
    }

    /// <summary>
    /// サブコンが選択された際に呼ばれる
    /// </summary>
    public override void OnActive()
    {
        // Rebuilding the list first means an empty list generates the room cameras before the top
        // camera is built again here.
        base.OnActive();
        UpdateCameraList();
        CreateTopCam();
    }
}
