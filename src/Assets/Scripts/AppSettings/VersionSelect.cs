// Project class missing from the sources, rewritten from its callers (views' UpdateLang, LoginController, HomeController, ProjectController, DesignModel, Room …).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's edition and language. One scene object carries it; Instance is set in Awake.
/// Language texts come from Resources "Lang/lang - UI" (a CSV, one row per text, one column per language:
/// column 0 Traditional Chinese, column 1 English), and from the tables "Lang/Localization - &lt;table&gt;"
/// (column 0 the key, then one column per language in the same order).
/// </summary>
public class VersionSelect : MonoBehaviour
{
    public enum VersionEnum
    {
        Normal,
        Office,
        Residential,
        Standard,
        House,
        Loft_Condominium,
        HomeyDesign
    }

    //the order is the column order of the language files
    public enum LanguageEnum
    {
        TC,
        ENG
    }

    public static VersionSelect Instance;

    public VersionEnum Version = VersionEnum.Normal;
    public LanguageEnum Language = LanguageEnum.TC;

    const string LangFile = "Lang/lang - UI";
    const string LocalizationFile = "Lang/Localization - ";
    const string OfficeAccountFile = "Settings/OfficeAccount";

    List<string[]> _langContext;
    readonly Dictionary<string, Dictionary<string, string[]>> _tables = new Dictionary<string, Dictionary<string, string[]>>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    //rows of the language CSV, each split into its language columns
    public List<string[]> GetLangContext()
    {
        if (_langContext == null)
        {
            _langContext = LoadContext(LangFile);
        }
        return _langContext;
    }

    //the column of the current language
    public int GetLangIndex()
    {
        return (int)Language;
    }

    //switch to the next language and show it on every open page
    public void SetLang()
    {
        int count = Enum.GetValues(typeof(LanguageEnum)).Length;
        Language = (LanguageEnum)(((int)Language + 1) % count);

        List<string[]> lang = GetLangContext();
        int index = GetLangIndex();
        foreach (View view in FindObjectsOfType<View>())
        {
            try
            {
                view.UpdateLang(lang, index);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        foreach (AIUITranlator tranlator in FindObjectsOfType<AIUITranlator>(true))
        {
            try
            {
                tranlator.UpdateLang(lang, index);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    //a text of a localization table ("Login", "Home", "Common", "PelbeRo") in the current language
    public string GetLocalizedString(string key, string table)
    {
        if (!_tables.TryGetValue(table, out Dictionary<string, string[]> entries))
        {
            entries = new Dictionary<string, string[]>();
            if (Resources.Load<TextAsset>(LocalizationFile + table) != null)
            {
                foreach (string[] row in LoadContext(LocalizationFile + table))
                {
                    if (row.Length > 1 && row[0] != "")
                    {
                        entries[row[0]] = row;
                    }
                }
            }
            else
            {
                Debug.LogError("VersionSelect: no localization table " + table);
            }
            _tables[table] = entries;
        }

        if (entries.TryGetValue(key, out string[] texts) && texts.Length > GetLangIndex() + 1)
        {
            return texts[GetLangIndex() + 1];
        }
        Debug.LogError("VersionSelect: no text for " + table + "/" + key);
        return key;
    }

    //the office account that the Office edition's guest logins sign in with: {email, password}
    public string[] GetOfficeKey()
    {
        string email = "", password = "";
        TextAsset settings = Resources.Load<TextAsset>(OfficeAccountFile);
        if (settings == null)
        {
            Debug.LogError("VersionSelect: no office account settings");
            return new string[] { email, password };
        }
        foreach (string line in settings.text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = line.IndexOf('=');
            if (eq < 0)
            {
                continue;
            }
            string name = line.Substring(0, eq).Trim();
            string value = line.Substring(eq + 1).Trim();
            if (name == "Email")
            {
                email = value;
            }
            else if (name == "Password")
            {
                password = value;
            }
        }
        return new string[] { email, password };
    }

    //open a saved design of the office project list (by its SaveId): download its JSON, then enter the design
    public void LoadSavedScene(string saveId)
    {
        GameObject container = GameObject.Find("ControllerContainer");
        MainController mc = container.GetComponent<MainController>();
        DesignProject project = mc.GetSavedDesignProject().Find(p => p.SaveId == saveId);
        if (project == null)
        {
            Debug.LogError("VersionSelect: no saved design " + saveId);
            return;
        }

        HomeController hc = container.GetComponent<HomeController>();
        ProjectController pc = container.GetComponent<ProjectController>();
        hc.SelectedFlatData = mc.GetFlatsData().Find(x => x.FileID == project.DesignSceneId);
        mc.SelectedDesignProject = project;
        Action cb = () =>
        {
            hc.StartDesign(project, true);
        };
        pc.StartCoroutine(pc.LoadProjectJSON(cb));
    }

    //same reading as HomeController.LoadContext: one row a line, split on ',', "，" turned back into ','
    List<string[]> LoadContext(string file)
    {
        List<string[]> rows = new List<string[]>();
        TextAsset text = Resources.Load<TextAsset>(file);
        if (text == null)
        {
            Debug.LogError("VersionSelect: no language file " + file);
            return rows;
        }
        string[] newline = { "\r\n", "\r", "\n" };
        string[] lines = text.text.Split(newline, StringSplitOptions.None);
        for (int i = 0; i < lines.Length; i++)
        {
            string[] cells = lines[i].Split(',');
            for (int j = 0; j < cells.Length; j++)
            {
                cells[j] = cells[j].Replace("，", ",");
            }
            rows.Add(cells);
        }
        return rows;
    }
}
