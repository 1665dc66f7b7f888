/*
 * Base class for shop panels, with empty Initialize, OnOpen, OnClose and Select hooks.
 * CallBuyEvent forwards a purchase to the serialized buy-event caller.
 */
using UnityEngine;
using UnityEngine.UI;
using TELLEREN;

public class ShopPanel : MonoBehaviour {
	[System.NonSerialized] protected bool initialized = false;

	[SerializeField]
	private TELLEREN_BuyEvtsCaller m_buyEvent;
	[SerializeField]
	private int itemIdxOffset;

	protected void CallBuyEvent(int item, int? type = null, float? level = null){
		m_buyEvent.CallWithParams(
			item,
			type != null ? type+itemIdxOffset : null,
			level
		);
		
	}

	public virtual void Initialize () {

    }

    public virtual void OnOpen()
    {

    }
    public virtual void OnClose()
    {

    }

    public virtual void Select(int index)
    {

    }
}
