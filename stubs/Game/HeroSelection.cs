// Stand-in for the game's hero selection and global data (Assembly-CSharp.dll): a card for each
// main character, placed a fixed number to a page under the scene's page objects. Plain rules
// of its own; no screens are shown.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubClassData
{
    public bool MainCharacter;
    public Enums.HeroClass HeroClassSecondary;
}

public class Globals
{
    public static Globals Instance;

    public Dictionary<string, SubClassData> SubClass = new Dictionary<string, SubClassData>();
    // The game's language code, such as "en" or "zh-CN".
    public string CurrentLang = "en";
}

// A hero's card.
public class HeroSelection : MonoBehaviour { }

public class HeroSelectionManager : MonoBehaviour
{
    public static HeroSelectionManager Instance;

    // The scene's parent of the page objects, with its first page.
    public GameObject charactersPages;
    private readonly Dictionary<string, HeroSelection> heroSelectionDictionary = new Dictionary<string, HeroSelection>();
    private int heroesPerPage;

    private void Awake()
    {
        Instance = this;
        charactersPages = new GameObject("Pages");
        new GameObject("Page0").transform.parent = charactersPages.transform;
    }

    // Makes a card for each main character, then places them on the pages a frame later.
    public IEnumerator StartCoContinue()
    {
        heroesPerPage = 9;
        foreach (KeyValuePair<string, SubClassData> sc in Globals.Instance.SubClass)
            if (sc.Value.MainCharacter)
                heroSelectionDictionary[sc.Key] = new GameObject(sc.Key).AddComponent<HeroSelection>();
        yield return null;
        ArrangeHeroSelections(charactersPages, hero => hero.gameObject.activeSelf);
    }

    // Puts the heroes that the filter selects, in order, heroesPerPage to a page; heroes past
    // the last page stay off the pages.
    public void ArrangeHeroSelections(GameObject parent, Func<HeroSelection, bool> filter)
    {
        int placed = 0;
        foreach (HeroSelection hero in heroSelectionDictionary.Values)
        {
            if (!filter(hero)) continue;
            int page = placed / heroesPerPage;
            if (page >= parent.transform.childCount) break;
            hero.transform.parent = parent.transform.GetChild(page);
            placed++;
        }
    }
}
