using System;
using System.Collections;

// Plain finite state machine: states and transitions are enum members kept as ints.
// A transition not registered for the current state is ignored.
public class FiniteStateMachine
{
	public delegate void OnStateChangeDelegate(int from, int to);

	public event OnStateChangeDelegate onStateChange;

	private ArrayList states = new ArrayList();
	private Hashtable transitions = new Hashtable();
	private int currentState = -1;

	public void AddState(Enum state)
	{
		int s = Convert.ToInt32(state);
		if (!states.Contains(s))
		{
			states.Add(s);
		}
	}

	public void AddAllStates(Type enumType)
	{
		foreach (Enum state in Enum.GetValues(enumType))
		{
			AddState(state);
		}
	}

	public void AddStateTransition(Enum from, Enum to, Enum transition)
	{
		transitions[Key(Convert.ToInt32(from), Convert.ToInt32(transition))] = Convert.ToInt32(to);
	}

	public void SetCurrentState(Enum state)
	{
		currentState = Convert.ToInt32(state);
	}

	public int GetCurrentState()
	{
		return currentState;
	}

	public bool ApplyTransition(Enum transition)
	{
		object to = transitions[Key(currentState, Convert.ToInt32(transition))];
		if (to == null)
		{
			return false;
		}
		int from = currentState;
		currentState = (int)to;
		if (onStateChange != null)
		{
			onStateChange(from, currentState);
		}
		return true;
	}

	private static string Key(int state, int transition)
	{
		return state + ":" + transition;
	}
}
