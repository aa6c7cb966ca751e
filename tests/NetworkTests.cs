/*
 * Runs the sign-in, save, friends and code-validation network jobs against a local ServiceStandIn
 * server and checks what each job leaves behind. The constructor starts that server, boots the
 * test host, hooks the Unity log and points the service URL settings at the server, so every
 * request in these tests goes to it. Dispose unhooks the log and stops the server. Each test first
 * seeds the server, then starts a job through a facade or a screen. It then pumps frames with
 * TestHost.RunUntilReplied until a condition holds, and reads the result from the facades or from
 * captured log lines through Logged.
 */
using System;
using System.Collections.Generic;
using DeepThought;
using LUFAPI.net.stateservice;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The network jobs against the services' stand-in (stubs/ServiceStandIn): sign-in and the online save, the local save when
	// nobody is signed in, friends, and code validation. The service settings point at the stand-in.
	public class NetworkTests : IDisposable
	{
		#region Setup
		private readonly ServiceStandIn _server = new ServiceStandIn();
		/// <summary>
		/// Holds every line logged during the test. OnLog adds to it and Logged searches it, and
		/// both lock the list so a line added during a search cannot change it partway.
		/// </summary>
		private readonly List<string> _log = new List<string>();
		private readonly FlowFacade _flow;
		private readonly SaveDataFacade _saveData;

		public NetworkTests()
		{
			_server.Start();
			TestHost.Boot();
			// The handler is hooked before any request starts so that replies logged during the
			// test are captured. Dispose unhooks it, because the event belongs to the static host
			// and would otherwise keep writing into this finished test's list.
			UnityHost.LogWritten += OnLog;
			// the service settings of the application XML, pointed at the stand-in
			Facades<LEGOIDFacade>.Instance.tryGetNeuron("UserAccountFacade/url").Text = _server.StateUrl;
			Facades<LEGOIDFacade>.Instance.tryGetNeuron("ChimaFriendshipFacade/url").Text = _server.FriendsUrl;
			// One chained assignment sets both the application setting and ValidateCode's static
			// ServiceUrl to the server's validation address.
			ApplicationSettings.CODE_VALIDATION_URL = ValidateCode.ServiceUrl = _server.CodeValidationUrl;
			_flow = Facades<FlowFacade>.Instance;
			_saveData = Facades<SaveDataFacade>.Instance;
		}

		public void Dispose()
		{
			UnityHost.LogWritten -= OnLog;
			_server.Dispose();
		}

		private void OnLog(string text, LogType type)
		{
			lock (_log)
			{
				_log.Add(text);
			}
		}

		private string Logged(string start)
		{
			lock (_log)
			{
				// Gives the newest line with the prefix, or null while none has come, and the
				// tests wait on that null. Because the newest line wins, a second friend request
				// is read from its own reply, not from the first one.
				return _log.FindLast(line => line.StartsWith(start));
			}
		}

		// the player's session, as the page signs it in
		private void UseSession(string userToken, string legoId)
		{
			PlayerPrefs.SetString("LEGOID_SessionToken", userToken);
			// With a null id only the token is stored and the server is given no sign-in for it,
			// which is how the local-save test gets a player who is not signed in.
			if (legoId != null)
			{
				_server.SignIn(userToken, legoId);
			}
		}
		#endregion

		[Fact]
		public void SignedInUsersOnlineSaveLoadsAndSyncs()
		{
			UseSession("token-alice", "Alice");
			_server.SaveState("Alice", "<node name=\"gameDataSaved\"><node name=\"STUD_POINTS\" value=\"500\"/></node>");
			_flow.FollowLink("Intro");

			// Following Login from Intro starts the sign-in. The test expects the flow to come
			// back to Intro with both account facades signed in and the online save loaded into
			// the save data.
			_flow.FollowLink("Login");

			Assert.True(TestHost.RunUntilReplied(() => _flow.CurrentLocation == "Intro"), "the Login screen was not left");
			Assert.True(Facades<UserAccountFacade>.Instance.isSignedIn);
			Assert.True(Facades<ChimaUserAccountFacade>.Instance.isSignedIn);
			Assert.Equal("500", _saveData.getText("gameDataSaved/STUD_POINTS"));
		}

		[Fact]
		public void UserNotSignedInGoesBackAndLoadsTheLocalSave()
		{
			UseSession("token-nobody", null);
			PlayerPrefs.SetString(SaveDataFacade.TITLE_SAVE_KEY, "<node name=\"gameDataSaved\"><node name=\"STUD_POINTS\" value=\"1234\"/></node>");
			_flow.FollowLink("Intro");

			_flow.FollowLink("Login");

			Assert.True(TestHost.RunUntilReplied(() => _saveData.getText("gameDataSaved/STUD_POINTS") != null), "the local save was not loaded");
			Assert.Equal("Intro", _flow.CurrentLocation);
			Assert.False(Facades<UserAccountFacade>.Instance.isSignedIn);
			// Online but not signed in: the server was reached and refused the token, and the test
			// expects the local PlayerPrefs save to be loaded in place of the online one.
			Assert.True(Facades<UserAccountFacade>.Instance.isOnline);
			Assert.Equal("1234", _saveData.getText("gameDataSaved/STUD_POINTS"));
		}

		[Fact]
		public void FriendsListIsRequestedAndItsReplyParsed()
		{
			UseSession("token-alice", "Alice");
			_server.SignIn("token-bob", "Bob");
			_server.SignIn("token-carol", "Carol");
			// A request made both ways is expected to become a friendship, while a request made
			// only towards the signed-in user stays pending. The assertions below look for the
			// first in friends and the second in requests.
			_server.RequestFriendship("Bob", "Alice");
			_server.RequestFriendship("Alice", "Bob");
			_server.RequestFriendship("Carol", "Alice");
			GameObject screen = new GameObject("Friends");
			screen.AddComponent<FriendsScreen>();

			// Activating the screen sends the friends request. The reply is checked only through
			// the data the facade logs, so the assertions match its serialized neurons.
			screen.SendMessage("OnScreenActivated");

			const string listed = "Chima Friendship facade got friendship list. Data: ";
			Assert.True(TestHost.RunUntilReplied(() => Logged(listed) != null), "no friends list came back");
			Assert.Contains("<Neuron name=\"Status\" value=\"0\" />", Logged(listed));
			Assert.Contains("<Neuron name=\"friends\"><Neuron name=\"0\" value=\"Bob\" /></Neuron>", Logged(listed));
			Assert.Contains("<Neuron name=\"requests\"><Neuron name=\"0\" value=\"Carol\" /></Neuron>", Logged(listed));
		}

		[Fact]
		public void AddingAFriendByLegoIdSendsTheRequestAndReadsStatus()
		{
			UseSession("token-alice", "Alice");
			_server.SignIn("token-bob", "Bob");

			Facades<UserAccountFacade>.Instance.AddFriend("Bob");

			Assert.True(TestHost.RunUntilReplied(() => Logged("Friend successfully requested") != null), "the request got no success status");
			// The first request must reach the server as coming from the signed-in user. Sending
			// the same request again is expected to fail with an "already asked" message, which is
			// read from the newest failure line.
			Assert.Equal(new string[] { "Alice" }, _server.FriendRequestsTo("Bob"));

			Facades<UserAccountFacade>.Instance.AddFriend("Bob");

			Assert.True(TestHost.RunUntilReplied(() => Logged("Friend request failed") != null), "the repeated request got no failure status");
			Assert.Contains("Bob has been asked already", Logged("Friend request failed"));
		}

		[Fact]
		public void CodeIsValidatedFromTheReply()
		{
			_server.AddCode("CHIMA-2012");
			ValidateCode valid = new ValidateCode("CHIMA-2012");
			ValidateCode unknown = new ValidateCode("NOT-A-CODE");
			// a path the stand-in doesn't serve answers 404: the call fails
			ValidateCode.ServiceUrl = _server.BaseUrl + "missing/";
			ValidateCode lost = new ValidateCode("CHIMA-2012");
			// answered counts only the two good replies. A failure on either of them, or a success
			// on the 404 call, fails the test at once through Assert.Fail.
			int answered = 0;
			string lostError = null;
			valid.setListeners(eData => ++answered, eData => Assert.Fail("the valid code's call failed"));
			unknown.setListeners(eData => ++answered, eData => Assert.Fail("the unknown code's call failed"));
			lost.setListeners(eData => Assert.Fail("the 404 was taken as a reply"), eData => lostError = (eData as StateServiceEventData).ErrorText);

			valid.execute();
			unknown.execute();
			lost.execute();

			// All three calls are in flight together, so waiting on both conditions accepts the
			// replies in any order.
			Assert.True(TestHost.RunUntilReplied(() => answered == 2 && lostError != null), "the validation replies did not come");
			// Both codes arrive as successful replies, and only ValidationResult tells them apart:
			// 1 for the known code and 0 for the unknown one.
			Assert.Equal(1, valid.ValidationResult);
			Assert.Equal(0, unknown.ValidationResult);
			Assert.Contains("404", lostError);
		}
	}
}
