/*
 * Defines the "Controls" collection, which runs its tests one at a time, and tests the controls
 * library directly. Protected members are reached through small subclasses: TestPage for wizard
 * pages, TypingHexByteEdit for key input, and Items for the collection. Reflection calls
 * Button.OnClick. Each region builds its control without showing it, acts on it and checks state
 * or a logged order of calls.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using RennoVia.Controls;
using RennoVia.Controls.Common;
using RennoVia.Controls.HexView;
using RennoVia.Controls.Wizard;
using Xunit;

namespace GALRALIX.Tests
{
	/// <summary>
	/// Windows Forms controls are created one test at a time.
	/// </summary>
	[CollectionDefinition("Controls", DisableParallelization = true)]
	public class ControlsCollection
	{
	}

	/// <summary>
	/// The controls part: wizard navigation, the masked hex and text boxes, the text view's
	/// search and the collection events.
	/// </summary>
	[Collection("Controls")]
	public class ControlsTests
	{
		#region wizard
		/// <summary>
		/// Page that records what the wizard asks of it; Answer, when set, overrides OnNext.
		/// </summary>
		private class TestPage : InteriorPage
		{
			/// <summary>
			/// Records calls in order: "enter " plus the previous page number, "leave" and
			/// "cancel".
			/// </summary>
			public ArrayList Log = new ArrayList();
			/// <summary>
			/// int.MinValue means "no override"; any other value replaces the page chosen in
			/// OnNext.
			/// </summary>
			public int Answer = int.MinValue;

			public override void OnEnterPage(EventArgs args, int PrevPage)
			{
				Log.Add("enter " + PrevPage);
				base.OnEnterPage(args, PrevPage);
			}

			public override void OnLeavePage(EventArgs args)
			{
				Log.Add("leave");
				base.OnLeavePage(args);
			}

			public override void OnNext(EventArgs args, ref int pageNext)
			{
				// The base runs first so Answer replaces whatever it chose.
				base.OnNext(args, ref pageNext);
				if (Answer != int.MinValue)
					pageNext = Answer;
			}

			public override void OnCancel(EventArgs args)
			{
				Log.Add("cancel");
				base.OnCancel(args);
			}
		}

		private static WizardControl Wizard(params IWizardPage[] pages)
		{
			WizardControl wizard = new WizardControl();
			// Pages are numbered from 1 in add order; the first is the welcome page, the last the
			// finish page, and Activate enters page 1.
			for (int i = 0; i < pages.Length; i++)
				wizard.AddPage(i + 1, pages[i]);
			wizard.WelcomePage = 1;
			wizard.FinishPage = pages.Length;
			wizard.Activate();
			return wizard;
		}

		private static Button BarButton(WizardControl wizard, string name)
		{
			foreach (Control bar in wizard.Controls)
			{
				// The button bar is found by its type name; with no bar the result is null and
				// Click then fails on it.
				if (bar.GetType().Name == "ButtonControl")
					return (Button)bar.Controls[name];
			}
			return null;
		}

		/// <summary>
		/// Clicks a bar button the way the user would: only when it is shown and enabled.
		/// </summary>
		private static void Click(WizardControl wizard, string name)
		{
			Button button = BarButton(wizard, name);
			Assert.True(button.Visible && button.Enabled, name + " can't be clicked");
			// OnClick is called through reflection because PerformClick does nothing when the
			// button can't be selected, as in a wizard that is never shown.
			typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void WizardNextFollowsAddOrderOrNextPageAndBackRetracesTheWay()
		{
			TestPage one = new TestPage(), two = new TestPage(), three = new TestPage();
			CompletionPage last = new CompletionPage();
			WizardControl wizard = Wizard(one, two, three, last);
			Assert.Equal(1, wizard.SelectedPage);
			Assert.False(BarButton(wizard, "buttonBack").Enabled);

			one.NextPage = 3;
			Click(wizard, "buttonNext");
			Assert.Equal(3, wizard.SelectedPage);
			// Page 1 was entered with -1 (no previous page) and then left; page 3 was entered from
			// 1, and page 2 was skipped entirely.
			Assert.Equal(new object[] { "enter -1", "leave" }, one.Log.ToArray());
			Assert.Equal(new object[] { "enter 1" }, three.Log.ToArray());
			Assert.Empty(two.Log);

			Click(wizard, "buttonBack");
			Assert.Equal(1, wizard.SelectedPage);
			// After Back has returned to page 1, NextPage -1 means no choice, so Next follows add
			// order to page 2.
			one.NextPage = -1;
			wizard.NextClick();
			Assert.Equal(2, wizard.SelectedPage);
		}

		[Fact]
		public void WizardStaysOnPageWhenOnNextAnswersMinusTwo()
		{
			TestPage one = new TestPage(), two = new TestPage();
			WizardControl wizard = Wizard(one, two, new CompletionPage());
			one.Answer = -2;
			wizard.NextClick();
			Assert.Equal(1, wizard.SelectedPage);
			// With -2 the wizard stays: page 1 is not left and nothing else is entered.
			Assert.Equal(new object[] { "enter -1" }, one.Log.ToArray());
		}

		[Fact]
		public void WizardFinishPageShowsFinishInPlaceOfNextAndRaisesFinish()
		{
			TestPage one = new TestPage();
			WizardControl wizard = Wizard(one, new TestPage(), new CompletionPage());
			bool finished = false;
			wizard.Finish += delegate { finished = true; };
			Assert.False(BarButton(wizard, "buttonFinish").Visible);

			wizard.ChangeWizardPage(3);
			Assert.False(BarButton(wizard, "buttonNext").Visible);
			Click(wizard, "buttonFinish");
			Assert.True(finished);

			// Back from the finish page goes to page 1, the page reached before it, not page 2;
			// Next shows again there.
			Click(wizard, "buttonBack");
			Assert.Equal(1, wizard.SelectedPage);
			Assert.True(BarButton(wizard, "buttonNext").Visible);
		}

		[Fact]
		public void WizardCancelTellsThePageBeforeTheOwner()
		{
			TestPage one = new TestPage();
			WizardControl wizard = Wizard(one, new CompletionPage());
			wizard.Cancel += delegate { one.Log.Add("owner"); };
			Click(wizard, "buttonCancel");
			// The page hears Cancel before the owner's Cancel handler runs.
			Assert.Equal(new object[] { "enter -1", "cancel", "owner" }, one.Log.ToArray());
		}
		#endregion

		#region hex boxes
		private class TypingHexByteEdit : HexByteEdit
		{
			public void Type(string keys)
			{
				foreach (char c in keys)
					OnKeyPress(new KeyPressEventArgs(c));
			}

			public void Press(Keys key)
			{
				Message msg = new Message();
				// ProcessCmdKey takes the message by ref; an empty one is enough for the key to be
				// handled.
				ProcessCmdKey(ref msg, key);
			}
		}

		private static TypingHexByteEdit HexBox()
		{
			TypingHexByteEdit box = new TypingHexByteEdit();
			box.ErrorInvalid = false;
			box.HexData = new byte[0];
			box.InputChar = '_';
			box.InputMask = "HH";
			// "HH" is one byte as two hex digits; '_' marks an empty place.
			box.StdInputMask = MaskedEdit.InputMaskType.Hex;
			return box;
		}

		[Fact]
		public void HexByteEditTypingFillsPairsAndAddsAnEmptyOne()
		{
			TypingHexByteEdit box = HexBox();
			// 'g' is not hex and is dropped: 0a and FF fill two pairs, an empty "__" pair follows,
			// and the typed case stays in the text.
			box.Type("0aFgF");
			Assert.Equal("0a FF __", box.Text);
			Assert.Equal(new byte[] { 0x0A, 0xFF }, box.HexData);
		}

		[Fact]
		public void HexByteEditBackspaceEmptiesThePlaceBeforeTheCaret()
		{
			TypingHexByteEdit box = HexBox();
			box.Type("0aFF");
			// Back empties the second F, so HexData holds only the complete byte 0x0A; typing 1
			// then completes F1.
			box.Press(Keys.Back);
			Assert.Equal("0a F_ __", box.Text);
			Assert.Equal(new byte[] { 0x0A }, box.HexData);
			box.Type("1");
			Assert.Equal(new byte[] { 0x0A, 0xF1 }, box.HexData);
		}
		#endregion

		#region text view search
		private static StreamTextView View(string text)
		{
			StreamTextView view = new StreamTextView();
			view.Size = new System.Drawing.Size(400, 200);
			view.Stream = new MemoryStream(Encoding.ASCII.GetBytes(text));
			return view;
		}

		private static SearchResult Find(StreamTextView view, string text)
		{
			return view.SearchFirst(Encoding.ASCII.GetBytes(text), Encoding.ASCII);
		}

		/// <summary>
		/// Word starts: cat 0, concat 4 (its "cat" at 7), Cat 11, cats 15, dog 20; length 23.
		/// </summary>
		private const string Sample = "cat concat Cat cats dog";

		[Fact]
		public void TextSearchStepsDownThroughHitsAndWraps()
		{
			StreamTextView view = View(Sample);
			// Whole words only: hits are 0 and 11 (Cat matches too), concat and cats are not.
			// After 11 comes End, then Not with the position back at 0.
			view.MatchWholeWord = true;
			SearchResult hit = Find(view, "cat");
			Assert.Equal(SearchPosition.Inside, hit.SearchPosition);
			Assert.True(hit.SearchPosition.Equals(SearchPosition.Down));
			Assert.Equal(new long[] { 0, Sample.Length }, hit.SearchParameters);
			Assert.Equal(11, view.SearchNext().SearchParameters[0]);
			Assert.Equal(SearchPosition.End, view.SearchNext().SearchPosition);
			SearchResult again = view.SearchNext();
			Assert.Equal(SearchPosition.Not, again.SearchPosition);
			Assert.Equal(0, again.SearchParameters[0]);
		}

		[Fact]
		public void TextSearchUpStartsFromTheLastHit()
		{
			StreamTextView view = View(Sample);
			view.SearchUp = true;
			// Searching up starts from the last hit, "cats" at 15, then moves to "Cat" at 11.
			Assert.Equal(15, Find(view, "cat").SearchParameters[0]);
			Assert.Equal(11, view.SearchNext().SearchParameters[0]);
		}

		/// <summary>
		/// The search dialog stores its "Use" choice as ASCII (wildcards) or Hex (regular
		/// expressions); the view must take them to its regular-expression path.
		/// </summary>
		[Fact]
		public void TextSearchDialogsUseChoicesReachWildcardAndRegex()
		{
			StreamTextView view = View(Sample);
			view.TypeSearch = TypeSearch.ASCII;
			// The ? wildcard matches "dog" at 20, and the selection ends at its last byte, 22.
			Assert.Equal(20, Find(view, "d?g").SearchParameters[0]);
			Assert.Equal(22, view.LastSelectedByte);

			view = View(Sample);
			view.TypeSearch = TypeSearch.Hex;
			// Only "cats" has letters after c ending in s, so the match starts at 15.
			Assert.Equal(15, Find(view, "c[a-z]+s").SearchParameters[0]);
		}
		#endregion

		#region collection events
		private class Items : CollectionWithEvents
		{
			public int Add(object value)
			{
				// List.Add returns the new item's index, which Add passes on.
				return List.Add(value);
			}
		}

		[Fact]
		public void CollectionRaisesInsertedAfterAddAndClearingBeforeItemsGo()
		{
			Items items = new Items();
			ArrayList log = new ArrayList();
			items.Inserted += delegate(int index, object value) { log.Add(index + ":" + value + " of " + items.Count); };
			items.Clearing += delegate { log.Add("clearing " + items.Count); };
			items.Add("a");
			items.Add("b");
			items.Clear();
			// Inserted sees the count after each add (1, then 2), and Clearing sees both items
			// still present.
			Assert.Equal(new object[] { "0:a of 1", "1:b of 2", "clearing 2" }, log.ToArray());
			Assert.Equal(0, items.Count);
		}
		#endregion
	}
}
