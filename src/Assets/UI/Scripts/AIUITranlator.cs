/*
 * Rewrites the visible text of this object's UI hierarchy from a phrase table, so the whole screen
 * can be relabelled when the language changes. UpdateLang finds each label by a fixed child path
 * relative to this transform and takes its string from a fixed row of the table at the caller's
 * language column. Nothing is cached between calls, so each call relabels every label it reaches
 * from scratch. Some paths are tested first and have alternatives, which lets the same script
 * serve hierarchies where those objects sit elsewhere or are absent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


/// <summary>
/// Holds no fields; every lookup happens inside UpdateLang, so the component must sit on the root
/// object that all the paths are written against.
/// </summary>
public class AIUITranlator : MonoBehaviour
{
    void Start()
    {
        
    }

    /// <summary>
    /// lang is indexed as lang[row][index]: the row picks the phrase and index picks the language
    /// column. Rows up to 82 are read, so the list needs at least 83 entries, and every row read
    /// must be longer than index. Otherwise indexing throws, and labels after the failing line keep
    /// their old text. Each unconditional path must also resolve, because Find returns null for a
    /// missing child and the chained GetComponent call then throws.
    /// </summary>
    public void UpdateLang(List<string[]> lang, int index)
    {
        // The header title takes row 31, while the home and back buttons take rows 2 and 22; rows
        // do not follow path order, so a new label's row has to be chosen from the table rather
        // than from its neighbours here.
        transform.Find("Header/Title").GetComponent<TextMeshProUGUI>().text = lang[31][index];
        transform.Find("Header/HomeBtn/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[2][index];
        transform.Find("Header/Back/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[22][index];
        transform.Find("StepBar/1/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[32][index];
        transform.Find("StepBar/2/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[33][index];
        transform.Find("StepBar/3/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[34][index];
        transform.Find("StepBar/4/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[35][index];
        // Row 30 is shared with the price panel title further down, so the plan button and that
        // panel's heading always show the same phrase.
        transform.Find("StepBar/PricePlanBtn/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[30][index];
        
        // The room heading and the six room entries use consecutive rows 23 to 29, in the order
        // the entries are written here.
        transform.Find("RoomMenu/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[23][index];
        transform.Find("RoomMenu/Scroll View/Viewport/Content/Living Room/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[24][index];
        transform.Find("RoomMenu/Scroll View/Viewport/Content/Dining room/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[25][index];
        transform.Find("RoomMenu/Scroll View/Viewport/Content/Bedroom/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[26][index];
        transform.Find("RoomMenu/Scroll View/Viewport/Content/Study Room/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[27][index];
        transform.Find("RoomMenu/Scroll View/Viewport/Content/Bathroom/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[28][index];
        transform.Find("RoomMenu/Scroll View/Viewport/Content/Kitchen/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[29][index];

        // Style rows 37 to 44 are read again by the ReselectStyle section below, so changing one
        // of these rows changes the caption in both menus.
        transform.Find("StyleMenu/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[36][index];
        transform.Find("StyleMenu/Scroll View/Viewport/Content/Upload/Image2/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[37][index];
        transform.Find("StyleMenu/Scroll View/Viewport/Content/Minimalist Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[38][index];
        transform.Find("StyleMenu/Scroll View/Viewport/Content/Muji Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[39][index];
        transform.Find("StyleMenu/Scroll View/Viewport/Content/Modern Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[40][index];
        transform.Find("StyleMenu/Scroll View/Viewport/Content/Industrial Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[41][index];
        transform.Find("StyleMenu/Scroll View/Viewport/Content/Scandinavian Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[42][index];
        transform.Find("StyleMenu/Scroll View/Viewport/Content/Luxury Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[43][index];
        transform.Find("StyleMenu/Scroll View/Viewport/Content/Country Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[44][index];
        transform.Find("StyleMenu/SubStyleList/Total").GetComponent<TextMeshProUGUI>().text = lang[45][index];

        transform.Find("Menu/Input/Content/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[46][index];
        transform.Find("Menu/Input/Content/EditStyle/Text").GetComponent<TextMeshProUGUI>().text = lang[48][index];
        transform.Find("Menu/Output/Content/Text").GetComponent<TextMeshProUGUI>().text = lang[47][index];
        // A null result from Find converts to false for a Unity object, so this optional label is
        // skipped without error when that child is missing.
        if (transform.Find("Menu/Output/Content/Reupload/Text")) { transform.Find("Menu/Output/Content/Reupload/Text").GetComponent<TextMeshProUGUI>().text = lang[49][index]; }
        // When the run label is not under Output/Content/AINow, the Buttons/AINow/run object is
        // used instead and must carry the TextMeshProUGUI itself, because no child text object is
        // searched there; the again label in the next branch follows the same pattern with row 55.
        if (transform.Find("Menu/Output/Content/AINow/run/Text (TMP)")) {

            transform.Find("Menu/Output/Content/AINow/run/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[50][index];
        }
        else
        {
            transform.Find("Menu/Buttons/AINow/run").GetComponent<TextMeshProUGUI>().text = lang[50][index];
        }
        if (transform.Find("Menu/Output/Content/AINow/again/Text (TMP)")) { transform.Find("Menu/Output/Content/AINow/again/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[55][index]; }
        else { transform.Find("Menu/Buttons/AINow/again").GetComponent<TextMeshProUGUI>().text = lang[55][index]; }
        
        
        transform.Find("Menu/Output/Content/ShowBeforeAI/Label").GetComponent<TextMeshProUGUI>().text = lang[58][index];
        transform.Find("Menu/Output/Content/AISettingPanel/Container/Panel/Title").GetComponent<TextMeshProUGUI>().text = lang[59][index];
        transform.Find("Menu/Output/Content/AISettingPanel/Container/Panel/DenoisingTitle").GetComponent<TextMeshProUGUI>().text = lang[62][index];
        transform.Find("Menu/Output/Content/AISettingPanel/Container/Panel/StyleTitle").GetComponent<TextMeshProUGUI>().text = lang[60][index];
        transform.Find("Menu/Output/Content/AISettingPanel/Container/Panel/orgTitle").GetComponent<TextMeshProUGUI>().text = lang[61][index];


        // Row 56 is written to the bottom History button and, when one exists, to a History button
        // in the header as well.
        transform.Find("Menu/Bottom/History/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[56][index];
        if (transform.Find("Header/History/Text (TMP)")) { transform.Find("Header/History/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[56][index];}
        transform.Find("DownloadSelect/Content/Title").GetComponent<TextMeshProUGUI>().text = lang[63][index];
        transform.Find("DownloadSelect/Content/Normal/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[64][index];
        transform.Find("DownloadSelect/Content/HighRes/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[65][index];

        transform.Find("ReselectStyle/Content/Title").GetComponent<TextMeshProUGUI>().text = lang[51][index];
        // Only the Upload text's presence is tested; when it exists, the sibling Text/Text (TMP)
        // label is also written without a check, so both must exist together. Otherwise the upload
        // caption inside the Style list is used with the shared row 37.
        if (transform.Find("ReselectStyle/Content/Upload/Text (TMP)"))
        {
            transform.Find("ReselectStyle/Content/Upload/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[52][index];
            transform.Find("ReselectStyle/Content/Text/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[53][index];
        }
        else
        {
            transform.Find("ReselectStyle/Content/Style/Upload/Image2/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[37][index];
        }
        transform.Find("ReselectStyle/Content/ConfirmBtn/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[54][index];

        // The reselect list repeats the StyleMenu styles by name and reads the same rows, so each
        // style caption matches in both places.
        transform.Find("ReselectStyle/Content/Style/Muji Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[39][index]    ;
        transform.Find("ReselectStyle/Content/Style/Scandinavian Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[42][index];
        transform.Find("ReselectStyle/Content/Style/Country Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[44][index];
        transform.Find("ReselectStyle/Content/Style/Modern Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[40][index];
        transform.Find("ReselectStyle/Content/Style/Minimalist Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[38][index];
        transform.Find("ReselectStyle/Content/Style/Industrial Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[41][index];
        transform.Find("ReselectStyle/Content/Style/Luxury Style/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[43][index];

        //price
        transform.Find("PricePanel/Container/Panel/Title").GetComponent<TextMeshProUGUI>().text =lang[30][index];
        transform.Find("PricePanel/Container/Panel/SubTitle").GetComponent<TextMeshProUGUI>().text = lang[68][index];
        // The three plans' benefit lists share rows 69 and 71 to 75 and differ only at point (4),
        // which takes row 75 for 15times, 70 for 100times and 76 for Enterprice.
        transform.Find("PricePanel/Container/Panel/BenefitsPan/15times/inc").GetComponent<TextMeshProUGUI>().text = lang[69][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/15times/List/point").GetComponent<TextMeshProUGUI>().text = lang[71][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/15times/List/point (1)").GetComponent<TextMeshProUGUI>().text = lang[72][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/15times/List/point (2)").GetComponent<TextMeshProUGUI>().text = lang[73][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/15times/List/point (3)").GetComponent<TextMeshProUGUI>().text = lang[74][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/15times/List/point (4)").GetComponent<TextMeshProUGUI>().text = lang[75][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/15times/List/point (4)").GetComponent<TextMeshProUGUI>().text = lang[75][index];

        transform.Find("PricePanel/Container/Panel/BenefitsPan/100times/inc").GetComponent<TextMeshProUGUI>().text = lang[69][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/100times/List/point (4)").GetComponent<TextMeshProUGUI>().text = lang[70][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/100times/List/point").GetComponent<TextMeshProUGUI>().text = lang[71][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/100times/List/point (1)").GetComponent<TextMeshProUGUI>().text = lang[72][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/100times/List/point (2)").GetComponent<TextMeshProUGUI>().text = lang[73][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/100times/List/point (3)").GetComponent<TextMeshProUGUI>().text = lang[74][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/100times/List/point (5)").GetComponent<TextMeshProUGUI>().text = lang[75][index];

        transform.Find("PricePanel/Container/Panel/BenefitsPan/Enterprice/inc").GetComponent<TextMeshProUGUI>().text = lang[69][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/Enterprice/List/point (4)").GetComponent<TextMeshProUGUI>().text = lang[76][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/Enterprice/List/point").GetComponent<TextMeshProUGUI>().text = lang[71][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/Enterprice/List/point (1)").GetComponent<TextMeshProUGUI>().text = lang[72][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/Enterprice/List/point (2)").GetComponent<TextMeshProUGUI>().text = lang[73][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/Enterprice/List/point (3)").GetComponent<TextMeshProUGUI>().text = lang[74][index];
        transform.Find("PricePanel/Container/Panel/BenefitsPan/Enterprice/List/point (5)").GetComponent<TextMeshProUGUI>().text = lang[75][index];

        // Plan names put a fixed count directly in front of row 77 with no separator: a count of
        // 10 gives "10" followed immediately by the row text, so any spacing has to be in the
        // table.
        transform.Find("PricePanel/Container/Panel/PlanBtnPan/15Btn/name").GetComponent<TextMeshProUGUI>().text = 10.ToString() +  lang[77][index];
        // Only the unit after the slash is translated; the dollar amounts are fixed strings that
        // are the same in every language.
        transform.Find("PricePanel/Container/Panel/PlanBtnPan/15Btn/PricePer").GetComponent<TextMeshProUGUI>().text = "$7.9 /" + lang[78][index];
        transform.Find("PricePanel/Container/Panel/PlanBtnPan/100Btn/name").GetComponent<TextMeshProUGUI>().text = 100.ToString() + lang[77][index];
        transform.Find("PricePanel/Container/Panel/PlanBtnPan/100Btn/PricePer").GetComponent<TextMeshProUGUI>().text = "$4.9 /" + lang[78][index];

        transform.Find("PricePanel/Container/Panel/PlanBtnPan/100Btn/Image/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[79][index];


        // The enterprise plan and the contact button take their whole text, including the price
        // line, from rows 80 to 82.
        transform.Find("PricePanel/Container/Panel/PlanBtnPan/EnterpriceBtn/name").GetComponent<TextMeshProUGUI>().text = lang[80][index];
        transform.Find("PricePanel/Container/Panel/PlanBtnPan/EnterpriceBtn/Price").GetComponent<TextMeshProUGUI>().text = lang[81][index];
        transform.Find("PricePanel/Container/Panel/PlanBtnPan/ContactUS/Text (TMP)").GetComponent<TextMeshProUGUI>().text = lang[82][index];





    }




}
