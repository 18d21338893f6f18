/*
 * Defines the contract for a story UI step: it is checked with IsValid, run with Execute, and
 * reports back through onComplete, after which its listeners and callback are cleared.
 * StoriesUIMultiCommand runs several commands at the same time and completes once every added
 * command has reported, counting each one once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Stories
{
	public abstract class StoriesUICommand 
	{

		public System.Action<StoriesUICommand> onComplete;

		public virtual void Clean()
		{
			CleanListeners();
			onComplete = null;
		}

		/// <summary>
		/// Listeners are removed before onComplete runs, and Clean then drops onComplete, so a
		/// later Complete call reaches no callback.
		/// </summary>
		protected void Complete()
		{
			CleanListeners();
			GarraVel.DataUtils.SafeCall<StoriesUICommand>(onComplete, this);
			Clean();
		}
		
		public abstract void Execute();
		
		public abstract void CleanListeners();
		
		public abstract bool IsValid();
		
		public abstract bool IsTrackedAsScreen();
	}
	
	public class StoriesUIMultiCommand : StoriesUICommand
	{
		protected List<StoriesUICommand> commands = new List<StoriesUICommand>();
		protected List<StoriesUICommand> completedCommands = new List<StoriesUICommand>();
		
		public void AddCommand(StoriesUICommand command)
		{
			commands.Add(command);
			command.onComplete += OnCommandComplete;
		}
		
		/// <summary>
		/// Duplicates are ignored, so the count compares distinct finished children with all added
		/// children; with two children, completion fires only after both have reported.
		/// </summary>
		private void OnCommandComplete(StoriesUICommand command)
		{
			if(!completedCommands.Contains(command))
			{ completedCommands.Add(command); }
			
			if(completedCommands.Count == commands.Count)
			{
				Complete();
			}
		}
		
		/// <summary>
		/// An empty multi command completes at once, because no child would ever call back.
		/// </summary>
		public override void Execute()
		{
			if(commands.Count == 0)
			{
				Complete();
			}
			else
			{
				foreach(var command in commands)
				{
					command.Execute();
				}
			}
		}
		
		public override void Clean()
		{
			foreach(var command in commands)
			{
				command.Clean();
			}
			
			base.Clean();
		}
		
		/// <summary>
		/// True when at least one child is valid; an empty list gives false, and each invalid child
		/// is only logged.
		/// </summary>
		public override bool IsValid()
		{
			bool result = false;
			foreach(var command in commands)
			{
				if(command.IsValid())
				{
					result = true;
				}
				else
				{
					Debug.LogError("Invalid UI command detected within multi command."+command.GetType()+" Skipping it!");
				}
			}
			return result;
		}
		
		public override void CleanListeners ()
		{
			foreach(var command in commands)
			{
				command.CleanListeners();
			}
		}
		
		public override bool IsTrackedAsScreen()
		{
			foreach(var command in commands)
			{
				if(command.IsTrackedAsScreen())
				{ return true; }
			}
			
			return false;
		}
		
		/// <summary>
		/// Only children that have already completed are checked, so the result covers every child
		/// only after the multi command has completed.
		/// </summary>
		public bool ContainForcedChoice()
		{
			bool result = false;
			foreach(var command in completedCommands)
			{
				if(command is ShowTextBoxUICommand)
				{
					result = (command as ShowTextBoxUICommand).IsForcedChoice;
					if(result)
					{ break; }
				}
			}
			
			return result;
		}
	}
}
