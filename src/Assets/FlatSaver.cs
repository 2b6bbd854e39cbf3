/*
 * Captures the current furnished floor plan as JSON and writes it to a text file under the
 * streaming assets folder. SaveRecordData reads the flat's rooms from the DesignController and the
 * flat's file ID from the HomeController, both on the same GameObject. It then adds the auto
 * designer's living room, bathroom and bedroom furniture sets. Update drives it from the keyboard:
 * C starts the save as a coroutine, and S hands off to a separate SaveLoader. The whole save
 * finishes before the coroutine's only yield, so it runs within the frame in which it was started.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Needs a DesignController and a HomeController on this same GameObject. GetComponent does not
/// look at parents or children, and if either is missing the save ends with a
/// NullReferenceException before anything is written.
/// </summary>
public class FlatSaver : MonoBehaviour
{
    /// <summary>
    /// Builds one JSON object with the keys RoomID, DesignedRoom, LivingRoom, Bathroom and Bedroom,
    /// then writes it as text. Every piece's transform is stored as three objects of x, y and z
    /// numbers: Position and Rotation in world space, and Scale in local space.
    /// </summary>
    public IEnumerator SaveRecordData()
    {
        
        // Files go into a Record subfolder of the streaming assets folder; the file name is added
        // only at the write at the end.
        string savePath = Application.streamingAssetsPath + "/Record";

        // Only one DesignController is read; its CurrentFlat supplies the per-room lists and its
        // AutoDesigner supplies the living, bathroom and bedroom sets, and the two parts are
        // gathered independently of each other.
        DesignController designControl = this.GetComponent<DesignController>();
        var lastLayout = designControl.AutoDesigner;
        JSONObject save_json = new JSONObject();
        // The same FileID is used again as the file name. The saved RoomID therefore always
        // matches the name of the file it is in, and saving the same flat again overwrites the
        // earlier file.
        save_json.Add("RoomID", this.GetComponent<HomeController>().SelectedFlatData.FileID);
        JSONArray DesignedRoom = new JSONArray();

        // 평면도에 대한 데이터
        foreach (var room in designControl.CurrentFlat.RoomList)
        {
            // One entry per room, in RoomList order. A room with no furniture still gets an entry,
            // with an empty FurnitureList.
            JSONObject designedRoom = new JSONObject();
            designedRoom.Add("RoomName", room.RoomName);
            // RoomType is stored as the string that ToString returns for it, not as a number.
            designedRoom.Add("RoomType", room.RoomType.ToString());
            JSONArray FurnitureList = new JSONArray();
            // GetComponentsInChildren searches FurnitureGroup itself and all its descendants, and
            // by default skips inactive objects. Hidden furniture is therefore not saved, and a
            // Furniture nested inside another Furniture becomes a separate entry with its own
            // world transform.
            foreach (var furni in room.FurnitureGroup.GetComponentsInChildren<Furniture>())
            {
                JSONObject furniture = new JSONObject();
                // The GameObject's name is the only identifier written for each piece. Two pieces
                // with the same name give two entries with the same ID.
                furniture.Add("ID", furni.name);
                // 가구 데이터(가구 ID, 가구 Position,  가구 Rotation, 가구 Scale.)

          

                JSONObject position = new JSONObject();
                // transform.position is the world position, so the saved value already includes
                // every parent's offset, rotation and scale.
                position.Add("x", furni.transform.position.x);
                position.Add("y", furni.transform.position.y);
                position.Add("z", furni.transform.position.z);
                furniture.Add("Position", position);
                JSONObject rotation = new JSONObject();
                // eulerAngles returns each angle in the 0 to 360 range, so a turn of -90 degrees
                // about y is written as 270.
                rotation.Add("x", furni.transform.eulerAngles.x);
                rotation.Add("y", furni.transform.eulerAngles.y);
                rotation.Add("z", furni.transform.eulerAngles.z);
                furniture.Add("Rotation", rotation);

                JSONObject scale = new JSONObject();
                // localScale ignores parent scale. For example, a piece scaled 2 under a group
                // scaled 0.5 looks full size on screen but is saved with 2.
                scale.Add("x", furni.transform.localScale.x);
                scale.Add("y", furni.transform.localScale.y);
                scale.Add("z", furni.transform.localScale.z);
                furniture.Add("Scale", scale);

                FurnitureList.Add(furniture);

                // Each piece adds four log lines and each room adds one more. A flat with 40
                // pieces in 5 rooms therefore writes 165 log lines per save, before the full dump
                // below.
                Debug.Log(furni.name);
                Debug.Log(furni.transform.position);
                Debug.Log(furni.transform.eulerAngles);
                Debug.Log(furni.transform.localScale);

            }
            designedRoom.Add("FurnitureList", FurnitureList);
            DesignedRoom.Add(designedRoom);

            Debug.Log(designedRoom.ToString());
            
        }
        save_json.Add("DesignedRoom", DesignedRoom);

        // The living room is a single object, not an array. lastLayout and its LivSet are read
        // without null checks, so a missing auto design throws here after the room list is built
        // but before any file is written.
        var livSet = lastLayout.LivSet;
        var livst = new JSONObject();
        // Each of the seven optional living room pieces is written only when it is not null. An
        // absent piece leaves its key out entirely rather than writing null, so a reader must test
        // for each key. Unlike the room lists, these entries carry no ID; only the key name tells
        // which piece it is.
        if (livSet.Sofa != null)
        {
            JSONObject sofa = new JSONObject();
            

            JSONObject position = new JSONObject();
            position.Add("x", livSet.Sofa.transform.position.x);
            position.Add("y", livSet.Sofa.transform.position.y);
            position.Add("z", livSet.Sofa.transform.position.z);
            sofa.Add("Position", position);
            JSONObject rotation = new JSONObject();
            rotation.Add("x", livSet.Sofa.transform.eulerAngles.x);
            rotation.Add("y", livSet.Sofa.transform.eulerAngles.y);
            rotation.Add("z", livSet.Sofa.transform.eulerAngles.z);
            sofa.Add("Rotation", rotation);

            JSONObject scale = new JSONObject();
            scale.Add("x", livSet.Sofa.transform.localScale.x);
            scale.Add("y", livSet.Sofa.transform.localScale.y);
            scale.Add("z", livSet.Sofa.transform.localScale.z);
            sofa.Add("Scale", scale);

            livst.Add("Sofa", sofa);
        }


        if (livSet.DiningTable != null)
        {
            // The same Position, Rotation and Scale layout as the sofa is repeated for each living
            // room piece, so changing the format means changing every block alike.
            JSONObject DiningTable = new JSONObject();


            JSONObject position = new JSONObject();
            position.Add("x", livSet.DiningTable.transform.position.x);
            position.Add("y", livSet.DiningTable.transform.position.y);
            position.Add("z", livSet.DiningTable.transform.position.z);
            DiningTable.Add("Position", position);
            JSONObject rotation = new JSONObject();
            rotation.Add("x", livSet.DiningTable.transform.eulerAngles.x);
            rotation.Add("y", livSet.DiningTable.transform.eulerAngles.y);
            rotation.Add("z", livSet.DiningTable.transform.eulerAngles.z);
            DiningTable.Add("Rotation", rotation);

            JSONObject scale = new JSONObject();
            scale.Add("x", livSet.DiningTable.transform.localScale.x);
            scale.Add("y", livSet.DiningTable.transform.localScale.y);
            scale.Add("z", livSet.DiningTable.transform.localScale.z);
            DiningTable.Add("Scale", scale);

            livst.Add("DiningTable", DiningTable);
        }

        // The living room set has its own Bed key, which is separate from the Bed entries in the
        // Bedroom array below.
        if (livSet.Bed != null)
        {
            JSONObject bed = new JSONObject();


            JSONObject position = new JSONObject();
            position.Add("x", livSet.Bed.transform.position.x);
            position.Add("y", livSet.Bed.transform.position.y);
            position.Add("z", livSet.Bed.transform.position.z);
            bed.Add("Position", position);
            JSONObject rotation = new JSONObject();
            rotation.Add("x", livSet.Bed.transform.eulerAngles.x);
            rotation.Add("y", livSet.Bed.transform.eulerAngles.y);
            rotation.Add("z", livSet.Bed.transform.eulerAngles.z);
            bed.Add("Rotation", rotation);

            JSONObject scale = new JSONObject();
            scale.Add("x", livSet.Bed.transform.localScale.x);
            scale.Add("y", livSet.Bed.transform.localScale.y);
            scale.Add("z", livSet.Bed.transform.localScale.z);
            bed.Add("Scale", scale);

            livst.Add("Bed", bed);
        }

        if (livSet.TV != null)
        {
            JSONObject TV = new JSONObject();


            JSONObject position = new JSONObject();
            position.Add("x", livSet.TV.transform.position.x);
            position.Add("y", livSet.TV.transform.position.y);
            position.Add("z", livSet.TV.transform.position.z);
            TV.Add("Position", position);
            JSONObject rotation = new JSONObject();
            rotation.Add("x", livSet.TV.transform.eulerAngles.x);
            rotation.Add("y", livSet.TV.transform.eulerAngles.y);
            rotation.Add("z", livSet.TV.transform.eulerAngles.z);
            TV.Add("Rotation", rotation);

            JSONObject scale = new JSONObject();
            scale.Add("x", livSet.TV.transform.localScale.x);
            scale.Add("y", livSet.TV.transform.localScale.y);
            scale.Add("z", livSet.TV.transform.localScale.z);
            TV.Add("Scale", scale);

            livst.Add("TV", TV);
        }

        if (livSet.Table != null)
        {
            // The local variable is named tableID, but the key written is Table, the same key the
            // bedroom sets use.
            JSONObject tableID = new JSONObject();


            JSONObject position = new JSONObject();
            position.Add("x", livSet.Table.transform.position.x);
            position.Add("y", livSet.Table.transform.position.y);
            position.Add("z", livSet.Table.transform.position.z);
            tableID.Add("Position", position);
            JSONObject rotation = new JSONObject();
            rotation.Add("x", livSet.Table.transform.eulerAngles.x);
            rotation.Add("y", livSet.Table.transform.eulerAngles.y);
            rotation.Add("z", livSet.Table.transform.eulerAngles.z);
            tableID.Add("Rotation", rotation);

            JSONObject scale = new JSONObject();
            scale.Add("x", livSet.Table.transform.localScale.x);
            scale.Add("y", livSet.Table.transform.localScale.y);
            scale.Add("z", livSet.Table.transform.localScale.z);
            tableID.Add("Scale", scale);

            livst.Add("Table", tableID);
        }

        if (livSet.Sit != null)
        {
            JSONObject Sit = new JSONObject();


            JSONObject position = new JSONObject();
            position.Add("x", livSet.Sit.transform.position.x);
            position.Add("y", livSet.Sit.transform.position.y);
            position.Add("z", livSet.Sit.transform.position.z);
            Sit.Add("Position", position);
            JSONObject rotation = new JSONObject();
            rotation.Add("x", livSet.Sit.transform.eulerAngles.x);
            rotation.Add("y", livSet.Sit.transform.eulerAngles.y);
            rotation.Add("z", livSet.Sit.transform.eulerAngles.z);
            Sit.Add("Rotation", rotation);

            JSONObject scale = new JSONObject();
            scale.Add("x", livSet.Sit.transform.localScale.x);
            scale.Add("y", livSet.Sit.transform.localScale.y);
            scale.Add("z", livSet.Sit.transform.localScale.z);
            Sit.Add("Scale", scale);


            livst.Add("Sit", Sit);
        }

        // The living room uses the key CCabinet, while bedroom sets use Cabinet, so a reader must
        // use each name in its own section.
        if (livSet.CCabinet != null)
        {
            JSONObject CCabinet = new JSONObject();


            JSONObject position = new JSONObject();
            position.Add("x", livSet.CCabinet.transform.position.x);
            position.Add("y", livSet.CCabinet.transform.position.y);
            position.Add("z", livSet.CCabinet.transform.position.z);
            CCabinet.Add("Position", position);
            JSONObject rotation = new JSONObject();
            rotation.Add("x", livSet.CCabinet.transform.eulerAngles.x);
            rotation.Add("y", livSet.CCabinet.transform.eulerAngles.y);
            rotation.Add("z", livSet.CCabinet.transform.eulerAngles.z);
            CCabinet.Add("Rotation", rotation);

            JSONObject scale = new JSONObject();
            scale.Add("x", livSet.CCabinet.transform.localScale.x);
            scale.Add("y", livSet.CCabinet.transform.localScale.y);
            scale.Add("z", livSet.CCabinet.transform.localScale.z);
            CCabinet.Add("Scale", scale);

            livst.Add("CCabinet", CCabinet);
        }

        // livst is added even when all seven pieces are null, so LivingRoom is always present,
        // possibly as an empty object.
        save_json.Add("LivingRoom", livst);


        // Produces one bathroom object per entry of bathRmSets, in list order. bathRmSets must not
        // be null, since a foreach over null throws before the file is written.
        var bathSets = lastLayout.bathRmSets;
        var bathSetsArray = new JSONArray();
        foreach (var bathSet in bathSets)
        {
            var bathst = new JSONObject();

            // Toilet, Basin and Tub are each optional on their own, so a bathroom object may hold
            // any subset of the three keys.
            if (bathSet.Toilet != null)
            {
                JSONObject Toilet = new JSONObject();


                JSONObject position = new JSONObject();
                position.Add("x", bathSet.Toilet.transform.position.x);
                position.Add("y", bathSet.Toilet.transform.position.y);
                position.Add("z", bathSet.Toilet.transform.position.z);
                Toilet.Add("Position", position);
                JSONObject rotation = new JSONObject();
                rotation.Add("x", bathSet.Toilet.transform.eulerAngles.x);
                rotation.Add("y", bathSet.Toilet.transform.eulerAngles.y);
                rotation.Add("z", bathSet.Toilet.transform.eulerAngles.z);
                Toilet.Add("Rotation", rotation);

                JSONObject scale = new JSONObject();
                scale.Add("x", bathSet.Toilet.transform.localScale.x);
                scale.Add("y", bathSet.Toilet.transform.localScale.y);
                scale.Add("z", bathSet.Toilet.transform.localScale.z);
                Toilet.Add("Scale", scale);

                bathst.Add("Toilet", Toilet);
            }
            if (bathSet.Basin != null)
            {
                JSONObject Basin = new JSONObject();


                JSONObject position = new JSONObject();
                position.Add("x", bathSet.Basin.transform.position.x);
                position.Add("y", bathSet.Basin.transform.position.y);
                position.Add("z", bathSet.Basin.transform.position.z);
                Basin.Add("Position", position);
                JSONObject rotation = new JSONObject();
                rotation.Add("x", bathSet.Basin.transform.eulerAngles.x);
                rotation.Add("y", bathSet.Basin.transform.eulerAngles.y);
                rotation.Add("z", bathSet.Basin.transform.eulerAngles.z);
                Basin.Add("Rotation", rotation);

                JSONObject scale = new JSONObject();
                scale.Add("x", bathSet.Basin.transform.localScale.x);
                scale.Add("y", bathSet.Basin.transform.localScale.y);
                scale.Add("z", bathSet.Basin.transform.localScale.z);
                Basin.Add("Scale", scale);


                bathst.Add("Basin", Basin);
            }
            if (bathSet.Tub != null)
            {
                JSONObject Tub = new JSONObject();


                JSONObject position = new JSONObject();
                position.Add("x", bathSet.Tub.transform.position.x);
                position.Add("y", bathSet.Tub.transform.position.y);
                position.Add("z", bathSet.Tub.transform.position.z);
                Tub.Add("Position", position);
                JSONObject rotation = new JSONObject();
                rotation.Add("x", bathSet.Tub.transform.eulerAngles.x);
                rotation.Add("y", bathSet.Tub.transform.eulerAngles.y);
                rotation.Add("z", bathSet.Tub.transform.eulerAngles.z);
                Tub.Add("Rotation", rotation);

                JSONObject scale = new JSONObject();
                scale.Add("x", bathSet.Tub.transform.localScale.x);
                scale.Add("y", bathSet.Tub.transform.localScale.y);
                scale.Add("z", bathSet.Tub.transform.localScale.z);
                Tub.Add("Scale", scale);

                bathst.Add("Tub", Tub);
            }

            // An empty object is still appended for a set with no pieces. The array length
            // therefore always equals the number of bathroom sets, and each index lines up with
            // bathRmSets.
            bathSetsArray.Add(bathst);
        }
        // An empty bathRmSets gives an empty Bathroom array rather than a missing key.
        save_json.Add("Bathroom", bathSetsArray);

        // Bedroom sets follow the bathroom pattern, with the optional keys Bed, Table, Sit and
        // Cabinet. bedRmSets must not be null either.
        var bedSets = lastLayout.bedRmSets;
        var bedSetsArray = new JSONArray();
        foreach (var bedSet in bedSets)
        {
            var bedst = new JSONObject();
            if (bedSet.Bed != null)
            {
                JSONObject bed = new JSONObject();


                JSONObject position = new JSONObject();
                position.Add("x", bedSet.Bed.transform.position.x);
                position.Add("y", bedSet.Bed.transform.position.y);
                position.Add("z", bedSet.Bed.transform.position.z);
                bed.Add("Position", position);
                JSONObject rotation = new JSONObject();
                rotation.Add("x", bedSet.Bed.transform.eulerAngles.x);
                rotation.Add("y", bedSet.Bed.transform.eulerAngles.y);
                rotation.Add("z", bedSet.Bed.transform.eulerAngles.z);
                bed.Add("Rotation", rotation);
                JSONObject scale = new JSONObject();
                scale.Add("x", bedSet.Bed.transform.localScale.x);
                scale.Add("y", bedSet.Bed.transform.localScale.y);
                scale.Add("z", bedSet.Bed.transform.localScale.z);
                bed.Add("Scale", scale);
                bedst.Add("Bed", bed);
            }

            if (bedSet.Table != null)
            {
                JSONObject tableID = new JSONObject();


                JSONObject position = new JSONObject();
                position.Add("x", bedSet.Table.transform.position.x);
                position.Add("y", bedSet.Table.transform.position.y);
                position.Add("z", bedSet.Table.transform.position.z);
                tableID.Add("Position", position);
                JSONObject rotation = new JSONObject();
                rotation.Add("x", bedSet.Table.transform.eulerAngles.x);
                rotation.Add("y", bedSet.Table.transform.eulerAngles.y);
                rotation.Add("z", bedSet.Table.transform.eulerAngles.z);
                tableID.Add("Rotation", rotation);

                JSONObject scale = new JSONObject();
                scale.Add("x", bedSet.Table.transform.localScale.x);
                scale.Add("y", bedSet.Table.transform.localScale.y);
                scale.Add("z", bedSet.Table.transform.localScale.z);
                tableID.Add("Scale", scale);

                bedst.Add("Table", tableID);
            }

            if (bedSet.Sit != null)
            {
                JSONObject Sit = new JSONObject();


                JSONObject position = new JSONObject();
                position.Add("x", bedSet.Sit.transform.position.x);
                position.Add("y", bedSet.Sit.transform.position.y);
                position.Add("z", bedSet.Sit.transform.position.z);
                Sit.Add("Position", position);
                JSONObject rotation = new JSONObject();
                rotation.Add("x", bedSet.Sit.transform.eulerAngles.x);
                rotation.Add("y", bedSet.Sit.transform.eulerAngles.y);
                rotation.Add("z", bedSet.Sit.transform.eulerAngles.z);
                Sit.Add("Rotation", rotation);

                JSONObject scale = new JSONObject();
                scale.Add("x", bedSet.Sit.transform.localScale.x);
                scale.Add("y", bedSet.Sit.transform.localScale.y);
                scale.Add("z", bedSet.Sit.transform.localScale.z);
                Sit.Add("Scale", scale);

                bedst.Add("Sit", Sit);
            }

            if (bedSet.Cabinet != null)
            {
                JSONObject Cabinet = new JSONObject();


                JSONObject position = new JSONObject();
                position.Add("x", bedSet.Cabinet.transform.position.x);
                position.Add("y", bedSet.Cabinet.transform.position.y);
                position.Add("z", bedSet.Cabinet.transform.position.z);
                Cabinet.Add("Position", position);
                JSONObject rotation = new JSONObject();
                rotation.Add("x", bedSet.Cabinet.transform.eulerAngles.x);
                rotation.Add("y", bedSet.Cabinet.transform.eulerAngles.y);
                rotation.Add("z", bedSet.Cabinet.transform.eulerAngles.z);
                Cabinet.Add("Rotation", rotation);

                JSONObject scale = new JSONObject();
                scale.Add("x", bedSet.Cabinet.transform.localScale.x);
                scale.Add("y", bedSet.Cabinet.transform.localScale.y);
                scale.Add("z", bedSet.Cabinet.transform.localScale.z);
                Cabinet.Add("Scale", scale);
                bedst.Add("Cabinet", Cabinet);
            }

            // Every bedroom set is appended, even when it holds no pieces, so each Bedroom index
            // lines up with bedRmSets.
            bedSetsArray.Add(bedst);
        }
        save_json.Add("Bedroom", bedSetsArray);

        // The whole document is logged in one entry before the write, so it appears in the console
        // even if writing the file fails.
        Debug.LogError(save_json.ToString());

        //Directory에 폴더가 없으면 만들어준다.
        if (!Directory.Exists(savePath))
        {
            // CreateDirectory also creates any missing parent folders. Without this step,
            // WriteAllText would throw DirectoryNotFoundException on the first save.
            Directory.CreateDirectory(savePath);
        }


        // WriteAllText creates or overwrites the file in one call, using UTF-8 by default.
        // GetComponent is called a second time here, so the HomeController and its
        // SelectedFlatData must still be present. For a FileID of 12, the file is Record/12.txt
        // inside the streaming assets folder.
        File.WriteAllText(savePath + "/" + this.GetComponent<HomeController>().SelectedFlatData.FileID + ".txt", save_json.ToString());

        // The only yield comes after the file is written, so StartCoroutine runs the whole save at
        // once and the coroutine just ends at the end of that frame. An exception earlier stops
        // the coroutine with no file written.
        yield return new WaitForEndOfFrame(); 
    }

    /// <summary>
    /// Update runs once per frame. GetKeyDown is true only in the frame the key goes down, so
    /// holding C saves once per press, not every frame.
    /// </summary>
    private void Update()
    {
        
        if (Input.GetKeyDown(KeyCode.C))
        {
            // SaveRecordData must be started through StartCoroutine. Calling it directly only
            // creates the iterator and runs none of its body, so nothing would be saved.
            StartCoroutine(SaveRecordData());
        }
        // This key is checked independently of C. Pressing both in the same frame runs the record
        // save first, then SaveProject.
        if (Input.GetKeyDown(KeyCode.S))
        {
            // Each press of S creates a fresh SaveLoader and calls SaveProject on it. Nothing from
            // this component is passed to it.
            var sample = new SaveLoader();
           sample.SaveProject();
        }
    }
}
