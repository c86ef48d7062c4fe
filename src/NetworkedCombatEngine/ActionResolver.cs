using System.Collections;

namespace NetworkedCombatEngine
{
	/// <summary>
	/// Performs the players' actions on the model and hands out their results.
	/// </summary>
	public class ActionResolver
	{
		private bool virtualMode;
		private int virtualActionCost;
		private object virtualData;
		private ArrayList resultEvents=new ArrayList();

		public event ActionResultDelegate ActionResult;
		public event CheckGameOverDelegate CheckGameOver;

		public ActionResolver()
		{
		}

		public bool VirtualMode
		{
			get { return virtualMode; }
		}

		public int VirtualActionCost
		{
			get { return virtualActionCost; }
			set { virtualActionCost=value; }
		}

		// tile id -> AP needed to reach it, used in virtual mode
		public object VirtualData
		{
			get { return virtualData; }
		}

		// the results of the action being performed; the turn controller adds its events here
		public ArrayList ResultEvents
		{
			get { return resultEvents; }
		}

		public void PerformAction(IAction action)
		{
			if(Combat.State != CombatState.Game)
				return;

			resultEvents=new ArrayList();
			BaseAction baseAction=action as BaseAction;
			if(baseAction != null && baseAction.Model == null)
				baseAction.Model=Combat.Model;

			// null: the unit or player cannot act now
			ArrayList results=action.Execute();
			if(results == null)
				return;

			resultEvents.AddRange(results);
			Combat.TurnController.ProcessQueues();

			if(CheckGameOver != null)
				CheckGameOver();

			if(Combat.LogReplay)
				Combat.LogAction(action, resultEvents);

			if(ActionResult != null)
				ActionResult(action, resultEvents);
		}
	}
}
