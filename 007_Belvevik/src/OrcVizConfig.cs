/*
 * Shows one orc model picked by specialisation and level from a fixed child hierarchy.
 * CollectGameObjects maps each direct child, named after a specialisation, to its grandchildren
 * keyed by a level parsed from their names, and hides every grandchild. SetupOrcViz only stores
 * the wanted type and level, so ShowHideOrcs must be called afterwards to make the choice visible.
 * ShowHideOrcs hides the model it showed last, then activates the matching grandchild, or logs a
 * warning when the type or level has no entry.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Lumberjack;

public class OrcVizConfig : MonoBehaviour
{
    public int OrcLevel = 1;
    public OrcSpecialisation Specialisation;
    /// <summary>
    /// Outer key is the specialisation taken from a child's name; inner key is the level parsed
    /// from a grandchild's name.
    /// </summary>
    private Dictionary<OrcSpecialisation, Dictionary<int, GameObject>> _orcSets = new Dictionary<OrcSpecialisation, Dictionary<int, GameObject>>();
    private bool _initialised = false;
    /// <summary>
    /// The only model ShowHideOrcs has switched on, kept so that the next call can switch it off
    /// again.
    /// </summary>
    private GameObject _lastOrc;

    public enum OrcSpecialisation
    {
        None, //Default
        Infantry, 
        Archery, 
        Cavalry,
        Monsters
    }

    public void SetupOrcViz(OrcSpecialisation type, int level)
    {
        Specialisation = type;
        OrcLevel = level;
    }

    void Awake()
    {
        CollectGameObjects();
    }

    public void ShowHideOrcs()
    {
        // Covers a call made before Awake has collected the children.
        if (!_initialised)
        {
            CollectGameObjects();
        }

        if (_lastOrc != null)
        {
            _lastOrc.SetActive(false);
        }

        if (_orcSets.ContainsKey(Specialisation))
        {
            if (_orcSets[Specialisation].ContainsKey(OrcLevel))
            {
                _lastOrc = _orcSets[Specialisation][OrcLevel];
                _lastOrc.SetActive(true);
                // Activating only the grandchild would leave it hidden if its specialisation
                // parent were inactive.
                _lastOrc.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                Logger.LogUi(LogLevel.WARN, "OrcVizConfig:CollectGameObjects - For " + Specialisation.ToString() + " there is no GameObject available for Level " + OrcLevel.ToString() );
            }
        }
        else
        {
            Logger.LogUi(LogLevel.WARN, "OrcVizConfig:CollectGameObjects - no GameObject available for " + Specialisation.ToString());
        }
    }

    /// <summary>
    /// Rebuilds the lookup from scratch, so it can be run again after the children change.
    /// </summary>
    public void CollectGameObjects()
    {
        int childCount = transform.childCount;
        OrcSpecialisation specType = OrcSpecialisation.None;
        _orcSets.Clear();
        _lastOrc = null;

        for(int i=0; i<childCount;i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            bool specFound = false;

            // Names are matched case-insensitively, so "Infantry" and "INFANTRY" both map to
            // Infantry.
            switch (child.name.ToLower())
            {
                case "infantry":
                    {
                        specType = OrcSpecialisation.Infantry;
                        break;
                    }
                case "archery":
                    {
                        specType = OrcSpecialisation.Archery;
                        break;
                    }
                case "cavalry":
                    {
                        specType = OrcSpecialisation.Cavalry;
                        break;
                    }
                case "monsters":
                    {
                        specType = OrcSpecialisation.Monsters;
                        break;
                    }
                case "none":
                    {
                        specType = OrcSpecialisation.None;
                        break;
                    }
                default:
                    {
                        Logger.LogUi(LogLevel.WARN, "OrcVizConfig:CollectGameObjects - unknown type " + child.name.ToLower());
                        // Despite its name, this flag is set only for an unrecognised child, which
                        // is then skipped whole.
                        specFound = true;
                        break;
                    }
            }

            if (specFound)
            {
                continue;
            }
            // Dictionary.Add throws on a duplicate key, so each specialisation name may appear on
            // only one child.
            _orcSets.Add(specType, new Dictionary<int, GameObject>());

            for (int j = 0; j < child.transform.childCount; j++)
            { 
                GameObject grandChild = child.transform.GetChild(j).gameObject;
                // The first three characters of a grandchild's name must parse as an integer, e.g.
                // "003_orc" gives level 3; shorter names make Substring throw, and a repeated
                // level makes Add throw.
                int orcLevel = int.Parse(grandChild.name.Substring(0, 3));
                _orcSets[specType].Add(orcLevel, grandChild);
                // Every model starts hidden, so ShowHideOrcs only ever has to switch one on.
                grandChild.SetActive(false);
              }
        }
        _initialised = true;
    }
}
