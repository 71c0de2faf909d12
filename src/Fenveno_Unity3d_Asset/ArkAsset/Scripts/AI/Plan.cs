/*
 * Plans choose which child of an STStateNode runs next by writing parent.curState and marking the
 * chosen child and the parent BS_START. Each child's behavior is asked IsFeasible with
 * Time.deltaTime, and a child without a behavior always counts as feasible. Priority picks the
 * highest feasible child. Sequence steps forward once per call and ends the parent after the last
 * child, SeqLoop wraps around to the first, Random draws children at random, and PlanOnly leaves
 * everything as it is.
 */
using UnityEngine;

namespace SmartTree
{
	public class STPlan
	{
		public string name;
		
		public STPlan()
		{
		}
		
		public virtual void ExecutePlan(STStateNode parent)
		{
		}
	}
	
	public class PlanPriority : STPlan
	{
		public PlanPriority() {}
		
		/// <summary>
		/// A call while a child is current only clears it, so the choice happens on the next call.
		/// Example: feasible children with priorities 1, 5, 3 give the child with 5; on a tie the
		/// earlier child stays, since the test is strictly greater.
		/// </summary>
		public override void ExecutePlan(STStateNode parent)
		{
			if(parent.curState != null)
			{
				parent.curState = null;
				return;
			}
			
			STStateNode next = null;
			// Starting at -1 lets a child with priority 0 be chosen; a child with a negative
			// priority is never chosen.
			int priority = -1;
			
			foreach (STStateNode sn in parent.childs)
			{
				if(sn.behavior != null)
				{
					bool feasible = sn.behavior.IsFeasible(Time.deltaTime);
					
					if(feasible == false)
						continue;
				}
				
				if (sn.priority > priority)
				{
					next = sn;
					priority = sn.priority;
				}
			}
			
			// Null when no child qualifies; the parent's state is then left unchanged.
			parent.curState = next;
			
			if(parent.curState != null)
			{
				parent.curState.state = EBehaviorState.BS_START;
				parent.state = EBehaviorState.BS_START;
			}
		}
	}
	
	public class PlanSequence : STPlan
	{
		public PlanSequence() {}
		
		/// <summary>
		/// With no current child, child 0 is taken if it is feasible or has no behavior; otherwise
		/// the search continues from index 1. Later calls move on from the current child's index.
		/// Requires at least one child, because childs[0] is read.
		/// </summary>
		public override void ExecutePlan(STStateNode parent)
		{
			STStateNode cur = parent.curState;
			
			bool sel = true;
			
			if(cur == null)
			{
				cur = parent.childs[0] as STStateNode;
				cur.state = EBehaviorState.BS_START;
				parent.state = EBehaviorState.BS_START;
				
				if(cur.behavior != null)
				{
					bool feasible = cur.behavior.IsFeasible(Time.deltaTime);
					
					if(feasible == true)
						sel = false;
				}
				else if(cur.behavior == null)
				{
					sel = false;
				}
			}
			
			if(sel == true)
			{
				// Example with 3 children and the current one at index 1: only index 2 is tried;
				// if it is infeasible, curState becomes null and the parent becomes BS_END.
				int idx = parent.childs.IndexOf(cur);
			
				idx ++;
				cur = null;
				
				for (int i=idx;i < parent.childs.Count;i ++)
				{
					cur = parent.childs[i] as STStateNode;
					
					if (cur != null)
					{
						if(cur.behavior != null)
						{
							bool feasible = cur.behavior.IsFeasible(Time.deltaTime);
					
							if(feasible == false)
							{
								cur = null;
								continue;
							}
						}
						
						cur.state = EBehaviorState.BS_START;
						parent.state = EBehaviorState.BS_START;
						break;
					}
				}
				
				if(cur == null)
				{
					parent.state = EBehaviorState.BS_END;
				}
			}
			
			parent.curState = cur;
		}
	}
	
	public class PlanSeqLoop : STPlan
	{
		public PlanSeqLoop() {}
		
		public override void ExecutePlan(STStateNode parent)
		{
			STStateNode cur = parent.curState;
			
			bool sel = true;
			
			if(cur == null)
			{
				cur = parent.childs[0] as STStateNode;
				cur.state = EBehaviorState.BS_START;
				parent.state = EBehaviorState.BS_START;
				
				if(cur.behavior != null)
				{
					bool feasible = cur.behavior.IsFeasible(Time.deltaTime);
					
					if(feasible == true)
						sel = false;
				}
				else if(cur.behavior == null)
				{
					sel = false;
				}
			}
			
			if(sel == true)
			{
				// Example with 3 children and the current one at index 2: the search wraps and
				// tries indices 0, 1, 2 in turn. If none is feasible, curState becomes null, but
				// the parent is not set to BS_END, unlike PlanSequence.
				int idx = parent.childs.IndexOf(cur);
				
				idx ++;
				
				if(idx >= parent.childs.Count)
					idx = 0;
				
				cur = null;
				
				for (int n = 0; n < parent.childs.Count; n ++)
				{
					cur = parent.childs[idx] as STStateNode;
					
					if (cur != null)
					{
						if(cur.behavior != null)
						{
							bool feasible = cur.behavior.IsFeasible(Time.deltaTime);
					
							if(feasible == false)
								cur = null;
						}
						
						if (cur != null)
						{
							cur.state = EBehaviorState.BS_START;
							parent.state = EBehaviorState.BS_START;
							break;
						}
					}
					
					idx ++;
					
					if(idx >= parent.childs.Count)
						idx = 0;
				}
			}
			
			parent.curState = cur;
		}
	}
	
	public class PlanRandom : STPlan
	{
		public PlanRandom() {}
		
		/// <summary>
		/// Like PlanPriority, a call while a child is current only clears it.
		/// UnityEngine.Random.Range with ints excludes the upper bound, so every index can be
		/// drawn; up to Count×100 draws are made, for example 400 for 4 children. If none succeeds,
		/// the parent becomes BS_IDLE.
		/// </summary>
		public override void ExecutePlan(STStateNode parent)
		{
			if(parent.curState != null)
			{
				parent.curState = null;
				return;
			}
			
			int idx = 0;
			
			int max = parent.childs.Count;
			
			STStateNode cur = null;
			
			for (int i=0; i< max * 100 ; i++)
			{ 
				idx = Random.Range(0, max);
				
				cur = parent.childs[idx] as STStateNode;
				
				if(cur != null)
				{
					if(cur.behavior != null)
					{
						bool feasible = cur.behavior.IsFeasible(Time.deltaTime);
						
						if(feasible == false)
						{
							cur = null;
							continue;
						}
					}
					
					break;
				}
			}
			
			if(cur == null)
			{
				parent.state = EBehaviorState.BS_IDLE;
				return;
			}
			
			parent.curState = cur;
			parent.state = EBehaviorState.BS_START;
			parent.curState.state = EBehaviorState.BS_START;
		}
	}
	
	public class PlanOnly : STPlan
	{
		public PlanOnly() {}
		
		/// <summary>
		/// Never changes curState, so the parent only runs its own behavior and actions.
		/// </summary>
		public override void ExecutePlan(STStateNode parent)
		{
		}
	}
}
