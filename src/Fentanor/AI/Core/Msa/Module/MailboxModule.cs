using UnityEngine;
using System;
using System.Collections.Generic;
using Fentanor.Type;
using Fentanor.AI.Core.Msa;
using Signal;

namespace Fentanor.AI.Core.Msa.Module {
	
	/// <summary>
	/// This module represent an Agent's postbox. it could receive a letter when its message are update
	/// and execute an associated handler to this event. 
	/// The Agent's MailboxModule could receive any IMail interface (Maill/Mail<T>).
	/// </summary>
	public class MailboxModule:AbstractModule {
		
		/// <summary>
		/// Mails are read first in, first out through GetMessage.
		/// </summary>
		private Queue<IMail> _mails = new Queue<IMail>();
		private Signal<MailboxModule> _received = new Signal<MailboxModule>();
		private Signal<Environment> _updated = null;
		private IMail _lastMail = null;

		public Signal<MailboxModule> received {
			get {
				return _received;
			}
		}
		public override void Initialize(Environment environment) {
			_updated = environment.updated;
		}
		/// <summary>
		/// Broadcast the specified message to the team.
		/// </summary>
		/// <param name="message">Message.</param>
		public void Broadcast(IMail message) {
			Team team = _owner.team;
			if (team != null) {
				MailboxModule mailModule;
				foreach (Agent agent in team.Agents) {
					if (agent != _owner) {
						mailModule =  agent.GetModule<MailboxModule>();
						if (mailModule != null) mailModule.Post (message); 
					}
				}
			}
		}

		// <summary>
		/// Memo the specified message to the job.
		/// </summary>
		/// <param name="message">Message.</param>
		public void Memo(IMail message) {
			Job job = _owner.job;
			if (job != null) {
				MailboxModule mailModule;
				foreach (Agent agent in job.Agents) {
					if (agent != _owner) {
						mailModule =  agent.GetModule<MailboxModule>();
						if (mailModule != null) mailModule.Post (message); 
					}
				}
			}
		}

		/// <summary>
		/// Post the specified message.
		/// </summary>
		/// <param name="message">Message.</param>
		public void Post (IMail message) {
			// Update is bound for one frame only, so any number of posts in a frame raise a single
			// received event.
			_mails.Enqueue (message);
			if (!_updated.HasCallback (Update))
				_updated.Bind (Update);
		}

		/// <summary>
		/// Sends to the specified agent.
		/// </summary>
		/// <param name="agent">Agent</param>
		/// <param name="message">Message.</param>
		public void SendTo (Agent agent, IMail message) {
			MailboxModule mailbox = agent.GetModule <MailboxModule> ();
			if (mailbox != null)
				mailbox.Post (message);
		}

		public void AnswerLastMail(IMail message) {
			// Answers the mail last returned by GetMessage; there must have been one.
			_lastMail.sender.GetModule <MailboxModule> ().Post (message);
		}

		public IMail GetMessage() {
			if (_mails.Count == 0)
				return null;
			else {
				_lastMail = _mails.Dequeue ();
				return _lastMail;
			}
		}

		public int NumMails()  {
			return _mails.Count;
		}

		public override void Update (Environment environment) {
			// Unbinds itself before notifying, so the next Post, even one from a received
			// handler, rebinds it.
			_updated.Unbind (Update);
			_received.Execute (this);
		}
		public override void Pause() {
		}
		public override void Resume() {
		}
		public override void Reset() {
			_owner = null;
			_received.Dispose();
			_mails.Clear ();
		}

		public override System.Type Type() {
			return typeof(Fentanor.AI.Core.Msa.Module.MailboxModule);
		}
	}
}
