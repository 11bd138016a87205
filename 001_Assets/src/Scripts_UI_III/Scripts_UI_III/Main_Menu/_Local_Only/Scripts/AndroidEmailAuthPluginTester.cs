/*
 * Debug screen for the Android email plugin. It shows the emails fetched once at Start, the
 * last-used auth email queried on every GUI pass, and the email returned from the selection
 * screen.
 */
using UnityEngine;
using System.Collections.Generic;

using Our.UI;

namespace Our 
{
	[RequireComponent(typeof(AndroidEmailAuthPlugin))]
	public class AndroidEmailAuthPluginTester : MonoBehaviour 
	{

#region Constants
		const string TAG = "AndroidEmailAuthPluginTester: ";
#endregion

#region Public members
#endregion

#region Private members
		private List<string> _EmailsList = new List<string>();
		private string _ReturnedEmail = "none";
#endregion

#region Methods
		private void Start()
		{
			_EmailsList = GetComponent<AndroidEmailAuthPlugin>().GetAllEmails();
		}

		// This gets called when an email account has been selected on the AndroidEmailSelectionScreen
		private void OnEmailSelected(string email)
		{
			_ReturnedEmail = email;
		}

		void OnGUI()
		{
			string emails = "none";
			if(_EmailsList != null)
			{
				emails = " ";
				foreach(string email in _EmailsList)
				{
					emails += email + ", ";
				}
				// Drops the trailing ", ": " a, b, " becomes " a, b". An empty list leaves " ",
				// and the length clamp at 0 turns it into "".
				emails = emails.Substring(0,Mathf.Max((emails.Length-2),0));
			}
			GUI.Label(new Rect(0,0,500,200), "Grabbed Emails: " + emails);
			GUI.Label(new Rect(0,50,500,200), "Returned email: " + _ReturnedEmail);
			GUI.Label(new Rect(0,100,500,200), "Last used email: " + GetComponent<AndroidEmailAuthPlugin>().GetLastUsedAuthEmail());

			if(GUI.Button(new Rect(0, Screen.height*0.5f, 200, 100), "OPEN EMAIL SELECTION"))
			{
				// OnEmailSelected is passed as the callback, so the chosen email is stored in
				// _ReturnedEmail and appears on the next GUI pass.
				AndroidEmailSelectionScreen.Get().OpenScreen(OnEmailSelected);
			}
		}

#endregion

	} // class AndroidEmailAuthPluginTester
} // namespace Our
