/*
 * Builds screenshot scenes. One second after Awake, Delay switches every Tile under SetsParent to
 * its screenshot graphics. Awake also sets test, so the first Update shows one random text and one
 * random set. Setting test to true again hides the previous pair and shows a new one. The ignore
 * lists make each pick avoid children already used until all of them have been shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BlockBlast;

public class ScreenShotCreator : MonoBehaviour
{
    public static ScreenShotCreator instance;

    public Color[] ColorSet1;
    public Color[] ColorSet2;
    public Color[] ColorSet3;
    public Color[] ColorSet4;
    public Color[] ColorSet5;
    public Color[] ColorSet6;

    public Transform TextsParent;
    public Transform SetsParent;
    public Transform mTextHolder;
    public Transform mSetHolder;

    public GameObject ShootingBall;

    public bool test;
    List<int> ignoreTextIndex = new List<int>();
    List<int> ignoreSSIndex = new List<int>();

    void Awake()
    {
        instance = this;
        test = true;
        Invoke("Delay", 1f);
    }

    public void Delay()
    {
        // The true argument includes inactive children, so tiles in hidden sets are switched too.
        var tiles = SetsParent.GetComponentsInChildren<Tile>(true);
        foreach(var tile in tiles)
        {
             tile.SetGraphicsSS();
        }

    }

    void Update()
    {
        if (test)
        {
          test = false;
          ShowText();
           ShowSet();
        }
    }

    void ShowText()
    {
        if(mTextHolder != null)
        {
            mTextHolder.gameObject.SetActive(false);
        }

        var index = UnityEngine.Random.Range(0, TextsParent.childCount);
        // Rerolls until it hits an unused child. Once every child is in the list, the condition
        // fails and repeats are allowed: with 3 children all used, 3 is not greater than 3, so the
        // first roll stands.
        while(ignoreTextIndex.Contains(index) && TextsParent.childCount > ignoreTextIndex.Count)
        {
            index = UnityEngine.Random.Range(0, TextsParent.childCount);
        }

        if (!ignoreTextIndex.Contains(index))
        {
            ignoreTextIndex.Add(index);
        }
        mTextHolder = TextsParent.GetChild(index);

        var colorIndex1 = 0;
        var colorIndex2 = 0;
        while (colorIndex1 == colorIndex2)
        {
            // Integer Range(1, 7) gives 1 to 6, one for each ColorSet. The loop rerolls until the
            // two sides differ.
            colorIndex1 = UnityEngine.Random.Range(1, 7);
            colorIndex2 = UnityEngine.Random.Range(1, 7);
        }

        Text t = mTextHolder.FindChild("Afront").GetComponent<Text>();
        // Each color set needs at least three entries: [0] front text, [1] front outline and [2]
        // back outline.
        t.color = GetColorArray(colorIndex1)[0];
        t.GetComponent<Outline>().effectColor = GetColorArray(colorIndex1)[1];
        t = mTextHolder.FindChild("Aback").GetComponent<Text>();
        t.GetComponent<Outline>().effectColor = GetColorArray(colorIndex1)[2];
         t = mTextHolder.FindChild("Bfront").GetComponent<Text>();
        t.color = GetColorArray(colorIndex2)[0];
        t.GetComponent<Outline>().effectColor = GetColorArray(colorIndex2)[1];
        t = mTextHolder.FindChild("Bback").GetComponent<Text>();
        t.GetComponent<Outline>().effectColor = GetColorArray(colorIndex2)[2];

        mTextHolder.gameObject.SetActive(true);
    }

    private Color[] GetColorArray(int i)
    {
        switch(i)
        {
            case 1: return ColorSet1;
            case 2: return ColorSet2;
            case 3: return ColorSet3;
            case 4: return ColorSet4;
            case 5: return ColorSet5;
            case 6: return ColorSet6;
        }
        // Values outside 1 to 6 fall back to ColorSet1.
        return ColorSet1;
    }

    void ShowSet()
    {
        if (mSetHolder != null)
        {
            mSetHolder.gameObject.SetActive(false);
        }

        var index = UnityEngine.Random.Range(0, SetsParent.childCount);
        while (ignoreSSIndex.Contains(index) && SetsParent.childCount > ignoreSSIndex.Count)
        {
            index = UnityEngine.Random.Range(0, SetsParent.childCount);
        }

        if (!ignoreSSIndex.Contains(index))
        {
            ignoreSSIndex.Add(index);
        }
        mSetHolder = SetsParent.GetChild(index);
        mSetHolder.gameObject.SetActive(true);
    }
}
