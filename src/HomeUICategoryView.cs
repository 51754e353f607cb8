using TabTale;
using FaceDesign;
using UnityEngine.EventSystems;

/// <summary>
/// Face-design category button: it takes its category from the init signal that follows its
/// creation and selects that category when tapped, which fills the item grid.
/// </summary>
public class HomeUICategoryView : GameView, IPointerClickHandler
{
	private FaceDesignCategory selfCategory;

	protected override void OnRegister()
	{
		base.OnRegister ();
		FaceDesignData.instance.initFaceCategorySignal.AddListener (Init);
	}

	protected override void OnUnRegister()
	{
		FaceDesignData.instance.initFaceCategorySignal.RemoveListener (Init);
		base.OnUnRegister ();
	}

	private void Init(FaceDesignCategory pCategory)
	{
		selfCategory = pCategory;
		// Each new button takes exactly one category, the one dispatched right after it is made.
		FaceDesignData.instance.initFaceCategorySignal.RemoveListener (Init);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		FaceDesignData.instance.curSelectedFaceCategorySignal.Dispatch (selfCategory);
	}
}
