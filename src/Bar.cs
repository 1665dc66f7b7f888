using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level bar of separate segments: Initialize builds total of them from the template, the first
/// Fill are filled and those past MaxValue are hidden.
/// </summary>
public class Bar : MonoBehaviour
{
	// One segment (a filled Image); it stays hidden and is copied beside itself.
	public Image segmentTemplate;

	[HideInInspector]
	public int total;

	List<Image> segments = new List<Image>();
	int fill;
	int maxValue;

	public int Fill
	{
		get { return fill; }
		set
		{
			fill = value;
			Refresh();
		}
	}

	public int MaxValue
	{
		get { return maxValue; }
		set
		{
			maxValue = value;
			Refresh();
		}
	}

	// May run more than once (UpgradableAbility.Awake is also called by hand), so old segments go.
	public void Initialize()
	{
		foreach (Image segment in segments)
		{
			if (segment != null)
				Destroy(segment.gameObject);
		}
		segments.Clear();
		segmentTemplate.gameObject.SetActive(false);
		maxValue = total;
		Refresh();
	}

	void Refresh()
	{
		// A cap above total (a skin's maxValue) gets the missing segments.
		while (segments.Count < maxValue)
		{
			Image segment = Instantiate(segmentTemplate, segmentTemplate.transform.parent);
			segment.name = segmentTemplate.name + " " + (segments.Count + 1);
			segments.Add(segment);
		}
		for (int i = 0; i < segments.Count; i++)
		{
			segments[i].gameObject.SetActive(i < maxValue);
			segments[i].fillAmount = i < fill ? 1f : 0f;
		}
	}
}
