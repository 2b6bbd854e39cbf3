/*
 * Singleton confirmation dialog for deleting the currently selected furniture. Awake stores the
 * instance and wires three buttons: confirm calls Remove on Furniture.SelectedFurniture, and every
 * button hides both the inner panel and the outer close button. OpenPanel fills the message and
 * both button labels from the language table for the current language, then shows both objects, so
 * the two always appear and disappear together.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmRomveFurntiurePanel : MonoBehaviour
{
    public static ConfirmRomveFurntiurePanel Instance;

    public Transform Container;
    public Button ConfirmBtn;
    public Button CloseBtn;
    public Button outCloseBtn;
    DesignController dc;
    void Awake()
    {



        // Instance is set in Awake, so OpenPanel callers need this object to have been active
        // once; a later instance's Awake overwrites it.
        Instance = this;
        Container = transform.Find("panel");
        ConfirmBtn = Container.Find("ConfirmBtn").GetComponent<Button>();
        CloseBtn = Container.Find("CancelBtn").GetComponent<Button>();


        outCloseBtn = transform.Find("close").GetComponent<Button>();
        ConfirmBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            Furniture.SelectedFurniture.Remove();
            Container.gameObject.SetActive(false);

            outCloseBtn.gameObject.SetActive(false);
        });
        CloseBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            Container.gameObject.SetActive(false);
            outCloseBtn.gameObject.SetActive(false);
        });
        outCloseBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            Container.gameObject.SetActive(false);
            outCloseBtn.gameObject.SetActive(false);
        });
    }
    public void OpenPanel()
    {
        dc = GameObject.Find("ControllerContainer").GetComponent<DesignController>();
        // Rows 179 to 181 fill the message, confirm and cancel labels, each indexed by the current
        // language.
        Container.Find("Text (TMP)").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[179][VersionSelect.Instance.GetLangIndex()];
        Container.Find("ConfirmBtn/Text (TMP)").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[180][VersionSelect.Instance.GetLangIndex()];
        Container.Find("CancelBtn/Text (TMP)").GetComponent<TextMeshProUGUI>().text = VersionSelect.Instance.GetLangContext()[181][VersionSelect.Instance.GetLangIndex()];
        Container.gameObject.SetActive(true);
        outCloseBtn.gameObject.SetActive(true);
    }
}
