/*
 * Shows the material slots for one recipe at one level, using two widget sets built in advance.
 * The normal set, together with a craft-stone widget, serves researched recipes, and the research
 * set serves unresearched ones. Awake creates both sets and hands each to its
 * DigitWidgetContainer. SetData then shows one container and fills its widgets from the recipe's
 * materials. Clicks on material widgets update the selection and go out through
 * OnMaterialSelected, along with the research state from the last SetData, while clicks on the
 * stone widget go out through OnCraftStonePressed.
 */
using UnityEngine;

using System.Collections.Generic;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class RecipeRow : MonoBehaviour {
	
	#region PRIVATE TYPES
	
	/// <summary>
	/// Scratch list of created GameObjects, filled by the Create methods and passed to a container
	/// in Awake.
	/// </summary>
	private List<GameObject> _widgets = new List<GameObject>();
	private List<BookMaterialWidget> _bookMaterialWidgetsNormal = new List<BookMaterialWidget>();
	private List<BookMaterialWidget> _bookMaterialWidgetsResearch = new List<BookMaterialWidget>();
	private CraftStoneWidget _craftStoneWidget;
	[SerializeField]
	private DigitWidgetContainer _digitContainerNormal;
	[SerializeField]
	private DigitWidgetContainer _digitContainerResearch;
    /// <summary>
    /// Set by SetData and sent with every material selection event.
    /// </summary>
    private bool _researched;

	#endregion
	
	#region PUBLIC TYPES

	public delegate void AddCraftStonePressedDelegate();
	private AddCraftStonePressedDelegate _onStoneSelected;
    public event AddCraftStonePressedDelegate OnCraftStonePressed {
		add {
			// Removing the handler before adding it stops it from being subscribed twice.
			_onStoneSelected -= value;
			_onStoneSelected += value;
		}
		remove {
			_onStoneSelected -= value;
		}
	}
	
	public delegate void MaterialWidgetSelectedDelegate( ItemInfo mat, int numHave, int index, bool researched );
	private MaterialWidgetSelectedDelegate _onMaterialSelected;
    public event MaterialWidgetSelectedDelegate OnMaterialSelected {
		add {
			_onMaterialSelected -= value;
			_onMaterialSelected += value;
		}
		remove {
			_onMaterialSelected -= value;
		}
	}

	public const int MAX_WIDGETS = 4;

	#endregion
	
	#region PRIVATE METHODS

	void Awake() {

		// Names follow the list count, so the normal widgets get ids 0 to 3 and names "1" to "4",
		// and the stone widget gets id 4 and name "5".
		for ( int i = 0; i < MAX_WIDGETS; ++i ) {
			CreateBookMaterialWidget( i, false );
		}
		CreateCraftStoneWidget( MAX_WIDGETS );
		_craftStoneWidget.GetUIEventListener().onClick += AddCraftStone;
		_digitContainerNormal.AddWidgetsInOrder( _widgets, true );
		// Clearing the list restarts the names, so the research widgets are also named "1" to "4"
		// and get ids 0 to 3.
		_widgets.Clear();

        for (int i = 0; i < MAX_WIDGETS; ++i)
        {
            CreateBookMaterialWidget(i, true);
        }
        _digitContainerResearch.AddWidgetsInOrder(_widgets, true);

        
	}

	#endregion

	
	private void AddCraftStone( GameObject craftStoneWidget ) {
		if ( _onStoneSelected != null ) {
			_onStoneSelected();
		}
	}
	
	/// <summary>
	/// Nothing changes when there is no listener. With one, the clicked widget toggles and every
	/// other normal widget is deselected, so clicking the selected widget leaves none selected.
	/// </summary>
	private void BookMaterialWidgetSelected( GameObject bookMaterialWidget ) {

		if ( _onMaterialSelected != null ) {

			BookMaterialWidget newWidget = bookMaterialWidget.GetComponent< BookMaterialWidget >();
			int id = newWidget.GetId();

			//--- update widget deselect states
			for ( int i = 0; i < _bookMaterialWidgetsNormal.Count; ++i ) {
				if ( i == id ) {
					_bookMaterialWidgetsNormal[ i ].IsSelected = !_bookMaterialWidgetsNormal[ i ].IsSelected;
				} else {
					_bookMaterialWidgetsNormal[ i ].IsSelected = false;
				}
			}

			_onMaterialSelected( newWidget.MaterialData, newWidget.TotalHave, newWidget.GetId(), _researched );
		}
	}
	
	#region PUBLIC METHODS
    	
    /// <summary>
    /// level is 1-based: level 3 reads Material[2] and TotalAvailable[2], and level 0 throws.
    /// RequiredMaterials may hold at most MAX_WIDGETS entries, and widgets past its count keep what
    /// they showed before.
    /// </summary>
    public void SetData( Recipe recipe, int level, RecipeItem currentStone, bool canCraft ) {
        int i = 0;      

        _researched = recipe.IsResearched;
        if (recipe.IsResearched)
        {
            _digitContainerNormal.gameObject.SetActive(true);
            _digitContainerResearch.gameObject.SetActive(false);
            foreach (RecipeMaterial mat in recipe.RequiredMaterials)
            {
				_bookMaterialWidgetsNormal[ i ].SetData( mat.Material[ level - 1 ], mat.TotalAvailable[ level - 1 ], recipe.IsResearched );               
                ++i;
            }
            // The stone widget lives in the normal container, so it is updated only for researched
            // recipes.
            _craftStoneWidget.SetData(currentStone, canCraft);
        }
        else
        {
            _digitContainerNormal.gameObject.SetActive(false);
            _digitContainerResearch.gameObject.SetActive(true);
            foreach (RecipeMaterial mat in recipe.RequiredMaterials)
            {
                _bookMaterialWidgetsResearch[i].SetData(mat.Material[level - 1], mat.TotalAvailable[level - 1], recipe.IsResearched);
                ++i;
            }
        }           
    }           		
	
	#endregion
	
	#region WIDGET CREATION

        private GameObject CreateBookMaterialWidget(int index, bool researchMode)
        {
            var widget = ClientSingleton.Instance.AssetBundleManager.ResourcesLoad("BookMaterialWidget") as GameObject;
            var go = Instantiate(widget) as GameObject;

            BookMaterialWidget newWidget = go.GetComponent<BookMaterialWidget>();
            newWidget.SetId(index);
            newWidget.GetUIEventListener().onClick += BookMaterialWidgetSelected;
            if (researchMode)
            {
                _bookMaterialWidgetsResearch.Add(newWidget);
            }
            else
            {
                _bookMaterialWidgetsNormal.Add(newWidget); 
            }
            _widgets.Add(go);
            go.name = _widgets.Count.ToString();

            return go;
        }

    private GameObject CreateCraftStoneWidget( int index ) {
		
		GameObject widget = ClientSingleton.Instance.AssetBundleManager.ResourcesLoad( "CraftStoneWidget" ) as GameObject;
		GameObject go = Instantiate( widget ) as GameObject;
		
		_craftStoneWidget = go.GetComponent< CraftStoneWidget >();
		_craftStoneWidget.SetId( index );
		
		_widgets.Add( go );
		go.name = _widgets.Count.ToString();
		
		return go;
	}
	
	#endregion
}
