/*
 * A saveable singleton of tutorial page rows that can be filtered by tutorial type and step. Each
 * row builds a resource folder path of the form type/step/ and loads its sprite from there.
 * SetSprite both requests the sprite through ResourceContainer with a callback and loads it
 * directly from Resources. The sprite field is therefore set right away and may be set again when
 * the callback runs.
 */
using System.Collections.Generic;
using System.Linq;
using Master;
using UnityEngine;

namespace Master
{
    [System.Serializable]
    public class TutotialDataList : SavableSingletonBase<TutotialDataList>
    {
        public List<TutorialData> m_tutorialList;

        public List<TutorialData> GetTutorialByStep(Tutorial_Type type, int step)
        {
            // Both filters keep list order, so pages come back in the order the rows were stored,
            // not sorted by number.
            return m_tutorialList.Where(x => x.tutorialType == type).Where(x => x.step == step).ToList();
        }

        public List<TutorialData> GetTutorialByType(Tutorial_Type type)
        {
            return m_tutorialList.Where(x => x.tutorialType == type).ToList();
        }

        public override string ToString()
        {
            string result = string.Empty;
            foreach (var data in m_tutorialList)
            {
                result += "\t" + data.ToString() + "\n";
            }

            return result;
        }
    }
}

[System.Serializable]
public class TutorialData
{
    [SerializeField] private int tutorial_type;
    public int step;
    public int number;
    public string message;

    public Sprite sprite;

    /// <summary>
    /// Cast from the serialized integer with no range check.
    /// </summary>
    public Tutorial_Type tutorialType => (Tutorial_Type) tutorial_type;

    public string GetPath()
    {
        string type = string.Empty;

        // A type with no case here leaves the folder name empty, which gives a path such as /2/.
        switch (tutorialType)
        {
            case Tutorial_Type.MAIN:
                type = "Main";
                break;
            case Tutorial_Type.HOME:
                type = "Home";
                break;
            case Tutorial_Type.SHOP:
                type = "Shop";
                break;
            case Tutorial_Type.ALBUM:
                type = "Album";
                break;
            case Tutorial_Type.MARATHON:
                type = "Marathon";
                break;
        }

        // For example, a HOME row with step 3 and number 1 gives Home/3/ here and the sprite path
        // Texture/Tutorial/Home/3/1.
        return $"{type}/{step}/";
    }

    public void SetSprite(System.Action callback = null)
    {
        // The callback stores the delivered sprite and then runs the optional callback passed in
        // by the caller.
        ResourceContainer.GetSprite("Texture/Tutorial/" + GetPath(), number.ToString(), (sp) =>
        {
            sprite = sp;
            if (callback != null)
            {
                callback.Invoke();
            }
        }, true, false);
        // Runs right after the request returns, regardless of when the request's callback fires.
        sprite = Resources.Load<Sprite>("Texture/Tutorial/" + GetPath() + number.ToString());
    }

    /// <summary>
    /// Loads from Resources on every call and never reads or writes the sprite field.
    /// </summary>
    public Sprite GetSprite()
    {
        return Resources.Load<Sprite>("Texture/Tutorial/" + GetPath() + number.ToString());
    }

    public override string ToString()
    {
        return $"type:{tutorial_type},step:{step},num:{number},message,{message}";
    }
}
