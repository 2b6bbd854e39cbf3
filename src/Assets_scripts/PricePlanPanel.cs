/*
 * Drives a price-plan popup with three selectable tiers and a contact button. Start finds the info
 * panels and buttons by fixed child paths, overwriting any values set in the inspector. It then
 * wires each tier button to show its own info panel and highlight while hiding the other two.
 * OpenPricePlan only reveals the container.
 */
using UnityEngine;
using UnityEngine.UI;

public class PricePlanPanel : MonoBehaviour
{
    public Transform Info15;
    public Transform Info100;
    public Transform InfoEnterprice;
    public Button Btn15;
    public Button Btn100;
    public Button BtnEnterprice;
    public Button ContactUsBtn;
    // Start is called before the first frame update
    void Start()
    {
        // These are fixed hierarchy names; if a child is renamed, Find returns null and Start
        // throws before the later listeners are added.
        Transform Info = transform.Find("Container/Panel/BenefitsPan");
        Info15 = Info.Find("15times");
        Info100 = Info.Find("100times");
        InfoEnterprice = Info.Find("Enterprice");
        Transform btnPan = transform.Find("Container/Panel/PlanBtnPan");
        Btn15 = btnPan.Find("15Btn").GetComponent<Button>();
        Btn100 = btnPan.Find("100Btn").GetComponent<Button>();
        BtnEnterprice = btnPan.Find("EnterpriceBtn").GetComponent<Button>();
        ContactUsBtn = btnPan.Find("ContactUS").GetComponent<Button>();
        // Each tier listener sets all three panels and all three highlights explicitly, so exactly
        // one tier appears selected whatever the prior state; adding a tier means editing every
        // listener.
        Btn15.onClick.AddListener(delegate ()
        {
            Info15.gameObject.SetActive(true);
            Info100.gameObject.SetActive(false);
            InfoEnterprice.gameObject.SetActive(false);
            Btn15.transform.Find("highlight").gameObject.SetActive(true);
            Btn100.transform.Find("highlight").gameObject.SetActive(false);
            BtnEnterprice.transform.Find("highlight").gameObject.SetActive(false);
        });
        Btn100.onClick.AddListener(delegate ()
        {
            Info15.gameObject.SetActive(false);
            Info100.gameObject.SetActive(true);
            InfoEnterprice.gameObject.SetActive(false);
            Btn15.transform.Find("highlight").gameObject.SetActive(false);
            Btn100.transform.Find("highlight").gameObject.SetActive(true);
            BtnEnterprice.transform.Find("highlight").gameObject.SetActive(false);
        });
        BtnEnterprice.onClick.AddListener(delegate ()
        {
            Info15.gameObject.SetActive(false);
            Info100.gameObject.SetActive(false);
            InfoEnterprice.gameObject.SetActive(true);
            Btn15.transform.Find("highlight").gameObject.SetActive(false);
            Btn100.transform.Find("highlight").gameObject.SetActive(false);
            BtnEnterprice.transform.Find("highlight").gameObject.SetActive(true);
        });
        
        ContactUsBtn.onClick.AddListener(delegate (){
            // Opens the system mail client with a prefilled subject and body; %0A%0D in the body
            // encodes a line break.
            Application.OpenURL("mailto:%20info@studio.example?subject=EmailSubject&body=Email%0A%0DBody");
        });
    }

    public void OpenPricePlan()
    {
        // Selection state is not reset here, so the popup reopens on the last chosen tier.
        transform.Find("Container").gameObject.SetActive(true);
    }
}
