/*
 * Shows a tournament segment's rewards as a vertical scrolling list, one widget per reward, and
 * can tick the reward that matches the player's rank. Awake builds, sizes and links the list.
 * SetData must run before SetRank, because SetRank reads the data list and the milestone flag that
 * SetData stores.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.Platform;
using UnityEngine;

public class TournamentRewardsWidget : MonoBehaviour
{
    [SerializeField]
    private PrefabInstantiator _scrollHolder;

    [SerializeField]
    private UISprite _background;

    [SerializeField]
    private UIScrollBar _scrollBar;

    private DigitScrollList _scrollList;
    private bool _milestoneTournament;

    private List<object> dataArr;

    private void Awake()
	{
        _scrollList = _scrollHolder.InstantiatePrefab<DigitScrollList>();
        _scrollList.ScrollDirection = DigitScrollList.Direction.Vertical;
		_scrollList.WidgetName = "RewardWidget";
        _scrollList.Init();
        _scrollList.GetDraggablePanel().scrollWheelFactor = 150;
        _scrollList.GetDraggablePanel().momentumAmount = 300;

        SetupForRowCount(3);

        dataArr = new List<object>(10);

        _scrollList.DragContentSetActive(true);

        List<GameObject> widgets = _scrollList.GetWidgetGameObjects();
        foreach (GameObject widget in widgets)
        {
            // Each reward widget's panel clips against the list's clipping panel.
            widget.GetComponent<RewardWidget>().Panel.parentClippingPanel = _scrollList.GetClippingPanel();
        }

        _scrollList.ScrollBar = _scrollBar;
	}

    private void SetupForRowCount(int rowCount)
    {
        // The area is at least three rows tall, so one reward still gets three times HEIGHT. The
        // clip range and collider are centred half a width right and half a height down, covering
        // the space right of and below the origin.
        int height = (int)(RewardWidget.HEIGHT * Mathf.Max(rowCount, 3));
        _background.width = (int)RewardWidget.WIDTH;
        _background.height = height;

        UIPanel clippingPanel = _scrollList.GetClippingPanel();
        clippingPanel.clipRange = new Vector4(RewardWidget.WIDTH * 0.5f, -height * 0.5f, RewardWidget.WIDTH, height);

        BoxCollider touchCollider = _scrollList.GetTouchBoxCollider();
        touchCollider.size = new Vector3(RewardWidget.WIDTH, height, 0);
        touchCollider.center = new Vector3(RewardWidget.WIDTH * 0.5f, -height * 0.5f, -1);
    }

    public void SetData(List<Reward> rewards, bool milestoneTournament = false)
    {
        _milestoneTournament = milestoneTournament;

        dataArr.Clear();
        for (int i = 0; i < rewards.Count; ++i)
        {
            RewardWidgetData data = new RewardWidgetData();
            // Every reward except the last shows a divider.
            data.dividerOn = i != rewards.Count - 1;
            data.isMilestone = milestoneTournament;
            data.isTicked = false;
            // Milestone ranks count down: four rewards get ranks 4, 3, 2 and 1; otherwise they get
            // 1 to 4.
            data.rank = milestoneTournament ? rewards.Count - i : i + 1;
            data.reward = rewards[i];
            dataArr.Add(data);
        }

        _scrollList.SetDataList(dataArr);
    }

    public void SetRank(int rank)
    {
        // Only milestone lists tick a reward. Rank r maps to index Count minus r, the entry
        // SetData numbered r: with four rewards, rank 1 is index 3. The rank must not exceed
        // Count.
        if (_milestoneTournament && rank > 0)
        {
            int index = dataArr.Count - rank;
            RewardWidgetData data = (RewardWidgetData)dataArr[index];
            data.isTicked = true;
            _scrollList.UpdateElement(data, index);
        }
    }
}
