/*
 * Carries messages between agents as IMail. The sender and title are set at construction, and the
 * generic form adds a typed content value.
 */
using System;
using UnityEngine;
using Fentanor.AI.Core.Msa;

namespace Fentanor.Type {
	public class Mail: IMail {
		
		private Agent _sender = null;
		private string _title = string.Empty;

		public Agent sender {
			get {
				return _sender;
			}
		}
		public string title {
			get {
				return _title;
			}
		}

		public Mail(Agent sender, string title) {
			_sender = sender;
			_title = title;
		}
	}

	/// <summary>
	/// Differs from Mail only by its content; all three values are read-only after construction.
	/// </summary>
	public class Mail<T>: IMail {
		
		private Agent _sender = null;
		private string _title = string.Empty;
		private T _content;
		public Agent sender {
			get {
				return _sender;
			}
		}
		public string title {
			get {
				return _title;
			}
		}
		
		public T content {
			get {
				return _content;
			}
		}

		public Mail(Agent sender, string title, T content) {
			_sender = sender;
			_title = title;
			_content = content;
		}
	}
}
