/*
 * Exercises the DeepThought node tree, where each XML tag name picks the node class registered
 * with NeuronFactoryStore. Each test builds its tree with Neuron.generate, then checks typed
 * construction, path lookup, change notification and bubbling, message propagation and its stop by
 * disposal, merging, serialization round trips and tick relays. Recorder is the probe node: it
 * logs the names of the messages and the change paths it receives.
 */
using System.Collections.Generic;
using DeepThought;
using Xunit;

namespace Tests
{
	public class DeepThoughtTests
	{
		#region Test Nodes
		// Records what reaches it; disposes the message named by its child "disposes"; handles changes when "handles" is true.
		public class Recorder : NeuronEx
		{
			/// <summary>
			/// Kept in arrival order, since the tests compare whole sequences.
			/// </summary>
			public List<string> messages = new List<string>();
			public List<string> changes = new List<string>();
			public Neuron lastMessage;
			public string childTextSeenInConstructor;

			public Recorder(Neuron parent, CreationParameters parameters)
				: base(parent, parameters)
			{
				// Read during construction; the XML test expects "hello" here, so children are
				// attached before this body runs.
				childTextSeenInConstructor = getText("child");
			}

			public override void onMessage(Neuron messageItem, Neuron resultItem)
			{
				// The base handling runs first, then the message is recorded.
				base.onMessage(messageItem, resultItem);
				messages.Add(messageItem.getName());
				lastMessage = messageItem;
				// A message named by the "disposes" child is disposed here. In the
				// down-propagation test this keeps it from a's child and from the later sibling b.
				if (messageItem.getName() == getText("disposes"))
				{
					messageItem.Dispose();
				}
			}

			public override bool onChange(string path)
			{
				changes.Add(path);
				// The return value tells the caller whether the change was handled; in the
				// bubbling test, true stops it from reaching further ancestors.
				return getBoolean("handles");
			}
		}
		#endregion

		/// <summary>
		/// xUnit builds a new instance for each test, so these tag-to-class registrations run
		/// before every test; "default", "Neuron" and "node" all make plain Neuron nodes.
		/// </summary>
		public DeepThoughtTests()
		{
			NeuronFactoryStore.add<Neuron>("default");
			NeuronFactoryStore.add<Neuron>("Neuron");
			NeuronFactoryStore.add<Neuron>("node");
			NeuronFactoryStore.add<Relay>("relay");
			NeuronFactoryStore.add<Recorder>("recorder");
			NeuronFactoryStore.add<DeepThoughtRoot>("DeepThoughtRoot");
		}

		[Fact]
		public void XmlBuildsTypedTreeWithValuesBeforeConstructorsReturn()
		{
			// The value attribute becomes the node's Number (7), while other attributes such as
			// speed become values read by name.
			Neuron root = Neuron.generate("<Neuron name=\"Root\"><recorder name=\"r\" value=\"7\" speed=\"3\"><node name=\"child\" value=\"hello\"/></recorder></Neuron>", null);

			Recorder recorder = root.getChild("r") as Recorder;
			Assert.NotNull(recorder);
			Assert.Equal("recorder", recorder.getType());
			Assert.Equal(7f, recorder.Number);
			Assert.Equal(3f, recorder.getNumber("speed"));
			Assert.Equal("hello", recorder.childTextSeenInConstructor);
			Assert.Same(root, recorder.getParent());
		}

		/// <summary>
		/// Paths are relative to the root, and "++" finds the named value anywhere below it
		/// (hintNumber sits under game/tutorials). A leading root name is accepted, and a missing
		/// name yields null.
		/// </summary>
		[Theory]
		[InlineData("config/playerCharacter", "100001")]
		[InlineData("++hintNumber", "4")]
		[InlineData("game/++hintNumber", "4")]
		[InlineData("Root/config/playerCharacter", "100001")]
		[InlineData("Root/++hintNumber", "4")]
		[InlineData("config/missing", null)]
		public void PathLookupFindsRelativeDescendantAndRootPrefixedPaths(string path, string expected)
		{
			Neuron root = Neuron.generate("<Neuron name=\"Root\"><Neuron name=\"config\" playerCharacter=\"100001\"/><Neuron name=\"game\"><Neuron name=\"tutorials\" hintNumber=\"4\"/></Neuron></Neuron>", null);

			Neuron found = root.tryGetNeuron(path);

			Assert.Equal(expected, found == null ? null : found.Text);
		}

		[Fact]
		public void GetPathResolvesFromRootWithOrWithoutRootName()
		{
			Neuron root = Neuron.generate("<Neuron name=\"Root\"><Neuron name=\"StatisticsFacade\"><Neuron name=\"game\" racesWon=\"0\"/></Neuron></Neuron>", null);
			Neuron racesWon = root.tryGetNeuron("++racesWon");

			// The path from getPath resolves back to the same node both as given and with the root
			// name put in front.
			Assert.Same(racesWon, root.tryGetNeuron(racesWon.getPath()));
			Assert.Same(racesWon, root.tryGetNeuron(root.getName() + "/" + racesWon.getPath()));
		}

		[Fact]
		public void ValueChangeReachesObserverAndChangeRefListener()
		{
			Neuron root = Neuron.generate("<Neuron name=\"Root\"><Neuron name=\"stats\" racesWon=\"0\"/><recorder name=\"observer\"/><recorder name=\"listener\"/></Neuron>", null);
			NeuronEx racesWon = (NeuronEx)root.getNeuron("stats/racesWon");
			Recorder observer = (Recorder)root.getChild("observer");
			Recorder listener = (Recorder)root.getChild("listener");
			// The observer sits on the value itself and the listener is attached through
			// AddChangeRef on "Number". Setting Boolean is expected to notify both, the observer
			// with a single valueChanged message whose reference child points back to racesWon.
			racesWon.getValue(true).addObserver(observer);
			racesWon.AddChangeRef("Number", listener);

			racesWon.Boolean = true;

			Assert.Equal(new[] { "valueChanged" }, observer.messages);
			Assert.Same(racesWon, observer.lastMessage.getChild("reference").getValue().getNeuron());
			Assert.Single(listener.changes);
		}

		[Fact]
		public void ChangeBubblesUpAncestorsUntilOneHandlesIt()
		{
			Neuron root = Neuron.generate("<recorder name=\"Root\"><recorder name=\"transform\" handles=\"true\"><recorder name=\"position\" x=\"0\"/></recorder></recorder>", null);

			// Each ancestor sees the path relative to itself, with the changed field appended. So
			// position gets "x.Number" and transform gets "position/x.Number"; because transform's
			// handles is true, the root gets nothing.
			root.setValue("transform/position/x", 5f);

			Assert.Equal(new[] { "x.Number" }, ((Recorder)root.getNeuron("transform/position")).changes);
			Assert.Equal(new[] { "position/x.Number" }, ((Recorder)root.getChild("transform")).changes);
			Assert.Empty(((Recorder)root).changes);
		}

		[Fact]
		public void DownMessageReachesDescendantsAndStopsWhenDisposed()
		{
			Neuron top = Neuron.generate("<recorder name=\"top\"><recorder name=\"a\" disposes=\"stop\"><recorder name=\"a1\"/></recorder><recorder name=\"b\"/></recorder>", null);
			Recorder a1 = (Recorder)top.getNeuron("a/a1");
			Recorder b = (Recorder)top.getChild("b");

			// "ping" goes down to all four nodes. "stop" reaches top and a, where a disposes it.
			// "local", with no propagate, stays on top.
			top.message(Extensions.CreateMessage("ping", "down"));
			top.message("<Neuron name=\"stop\" propagate=\"down\"/>");
			top.message(Extensions.CreateMessage("local", null));

			Assert.Equal(new[] { "ping", "stop", "local" }, ((Recorder)top).messages);
			Assert.Equal(new[] { "ping", "stop" }, ((Recorder)top.getChild("a")).messages);
			Assert.Equal(new[] { "ping" }, a1.messages);
			Assert.Equal(new[] { "ping" }, b.messages);
		}

		[Fact]
		public void MergeUpdatesByChildNameAddsMissingAndNestsNamedRoots()
		{
			Neuron data = Neuron.generate("<Neuron name=\"data\"><Neuron name=\"a\" value=\"1\"/></Neuron>", null);
			Neuron a = data.getChild("a");

			// A nameless root merges its children into data by name: a keeps its instance and
			// takes value 2, and b is added. A named root is added as a child instead, giving 3
			// children: a, b and Subs.
			data.merge("<Neuron><Neuron name=\"a\" value=\"2\"/><Neuron name=\"b\" value=\"3\"/></Neuron>");
			data.merge("<Neuron name=\"Subs\" active=\"false\"/>");

			Assert.Same(a, data.getChild("a"));
			Assert.Equal(2f, a.Number);
			Assert.Equal(3f, data.getNumber("b"));
			Assert.Equal("false", data.getText("Subs/active"));
			Assert.Equal(3, data.numChildren);
		}

		[Fact]
		public void MergeOfNeuronBringsInItsJsonChildren()
		{
			Neuron callback = Neuron.generate("<node name=\"requestFriendship\"/>", null);
			Neuron response = new Neuron(null, new CreationParameters());
			// addJson turns the JSON into child nodes under "JSON", with array items named by
			// index, so list/1 is "y"; the merge copies them into callback.
			response.addJson("JSON", "{\"Status\":1,\"message\":\"ok\",\"list\":[\"x\",\"y\"]}");

			callback.merge(response);

			Assert.Equal(1f, callback.getNumber("JSON/Status"));
			Assert.Equal("ok", callback.getText("JSON/message"));
			Assert.Equal("y", callback.getText("JSON/list/1"));
		}

		[Fact]
		public void SerializeAndGenerateRoundTrip()
		{
			Neuron original = Neuron.generate("<Neuron name=\"Root\" flag=\"true\"><recorder name=\"r\" value=\"2.5\"><node name=\"msg\" propagate=\"down\"/></recorder></Neuron>", null);
			// Changed after parsing, so the copy must carry 4.5, not the XML's 2.5. The copy must
			// also serialize identically and keep the Recorder class.
			original.getChild("r").Number = 4.5f;

			string xml = original.serialize();
			Neuron copy = Neuron.generate(xml, null);

			Assert.Equal(xml, copy.serialize());
			Assert.IsType<Recorder>(copy.getChild("r"));
			Assert.Equal(4.5f, copy.getNumber("r"));
			Assert.True(copy.getBoolean("flag"));
		}

		[Fact]
		public void RelayPassesEachTickToItsTarget()
		{
			DeepThoughtRoot root = (DeepThoughtRoot)Neuron.generate("<DeepThoughtRoot name=\"Root\"><Neuron name=\"relays\" relay=\"tick\"/><recorder name=\"target\"/></DeepThoughtRoot>", null);
			Recorder target = (Recorder)root.getChild("target");
			// The tick relay list is the child whose relay attribute is "tick", here "relays". The
			// relay made under it forwards each tick sent down the list to its target, so two
			// ticks give two records.
			Neuron relayList = root.GetTickRelayList();
			Relay relay = Extensions.CreateNode("target_relay", "relay", relayList) as Relay;
			relay.SetTarget(target);

			relayList.message(Extensions.CreateMessage(Neuron.TICK_STRING, "down"));
			relayList.message(Extensions.CreateMessage(Neuron.TICK_STRING, "down"));

			Assert.Same(root.getChild("relays"), relayList);
			Assert.Equal(new[] { Neuron.TICK_STRING, Neuron.TICK_STRING }, target.messages);
		}
	}
}
