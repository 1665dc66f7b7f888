/*
 * Plays character animation through one interface. With an Animator in the children, SetBool and
 * SetTrigger pass straight to it. Without one, they look up a named CharacterAction and play its
 * clip on the legacy Animation component. PlayAnimation either cross-fades at once or queues the
 * clip, and only an immediate play sets currentAction; Update catches up later when a queued clip
 * starts.
 */
using UnityEngine;

[System.Serializable]
public class CharacterAction
{
	[System.Serializable]
	public class AnimationEvent
	{
		public GameObject go;
		public string functionName;
		public float delay = 0;
	}

	public string name;
	public string animationName;
	public bool interrupt;
	public bool mustEnd;
	public float speed = 1;
	public float blendTime; 
	public AnimationEvent[] events;

	public void Act()
	{
		// Every event must have a non-null go; PlayAnimation fills missing ones before ApplyAction
		// calls Act.
		foreach(AnimationEvent e in events)
			e.go.BroadcastMessage(e.functionName);
	}
}

public class AnimationsHelper : MonoBehaviour
{
	public Animator animator;
	public Animation animation;
	public GameObject target;
	public CharacterAction[] actions;
	public CharacterAction currentAction;

	void Awake()
	{
		animator = GetComponentInChildren<Animator>();
		animation = GetComponentInChildren<Animation>();

		// The Animator wins when both components exist, so target is then the Animator's object.
		if(animator != null)
			target = animator.gameObject;
		else if (animation != null)
			target = animation.gameObject;
	}		

	void Update()
	{
		// Legacy Animation path only: when the current clip has stopped, currentAction is resynced
		// to the action whose clip is playing now (a queued one that has started).
		if(animator == null)
		{
			if(!animation.IsPlaying(currentAction.animationName))
			{
				foreach(CharacterAction action in actions)
				{					
					if(animation.IsPlaying(action.animationName))
					{
						currentAction = action;
						break;
					}
				}
			}
		}

	}

	public void SetBool(string _name, bool value)
	{
		if(animator != null)
			animator.SetBool(_name, value);
		else
		{
			ApplyAction(_name);		
		}
	}

	public void SetTrigger(string _name)
	{
		if(animator != null)
			animator.SetTrigger(_name);
		else
		{
			ApplyAction(_name);		
		}
	}

	private void ApplyAction(string _name)
	{
		for (int i=0; i < actions.Length; i++)
		{
			// The first action with a matching name wins; a name with no action does nothing.
			if(actions[i].name == _name)
			{	
				if(PlayAnimation(actions[i]))
					currentAction = actions[i];
				// Events fire at once, whether the clip played or was only queued.
				actions[i].Act();

				break;
			}
		}
	}

	private bool PlayAnimation(CharacterAction action)
	{ 
		foreach(CharacterAction.AnimationEvent e in action.events)
		{
			if(e.go == null)
				e.go = animation.gameObject;
		}

		// Needs a non-null currentAction. A non-interrupting action, or any action while the
		// current one has mustEnd set, takes the queued branch.
		if(action.interrupt && !currentAction.mustEnd)
		{
			animation[action.animationName].speed = action.speed;
			animation.CrossFade(action.animationName, action.blendTime);
		}
		else
		{
			// The clip waits its turn and keeps its previous speed, and currentAction is left for
			// Update to switch once the clip starts.
			animation.CrossFadeQueued(action.animationName, action.blendTime);
			return false;
		}

		return true;

	}
}
