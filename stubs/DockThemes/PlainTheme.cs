// Stand-in for the DockPanelSuite theme packages (ThemeVS2005 and the like), which no registry serves.
// DockPanelSuite 3.1.1 holds no theme of its own and refuses to show a DockContent without one: this is the
// smallest working theme, with plain tab strips and captions that a user can see and click, and splitters
// that move. It is linked into each part that has a DockPanel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockThemes
{
	/// <summary>
	/// A plain theme: system colours, a caption with the pane's title and a close box, a strip of tabs.
	/// </summary>
	internal class PlainTheme : ThemeBase, IPaletteFactory
	{
		public PlainTheme()
		{
			Skin = new DockPanelSkin();
			ColorPalette = new DockPanelColorPalette(this);
			PaintingService = new PlainPaintingService();
			// No image service is set, while the theme packages supply one with the images for
			// their caption and drag-guide buttons.
			ImageService = null;
			Extender.DockPaneCaptionFactory = new Factory();
			Extender.DockPaneStripFactory = new Factory();
			Extender.AutoHideStripFactory = new Factory();
			Extender.AutoHideWindowFactory = new Factory();
			Extender.DockPaneSplitterControlFactory = new Factory();
			Extender.WindowSplitterControlFactory = new Factory();
			Extender.DockWindowFactory = new Factory();
			Extender.DockOutlineFactory = new Factory();
			Extender.DockIndicatorFactory = new Factory();
			Extender.PaneIndicatorFactory = new Factory();
			Extender.PanelIndicatorFactory = new Factory();
		}

		public void Initialize(DockPanelColorPalette palette)
		{
			palette.MainWindowActive.Background = SystemColors.Control;
			palette.MainWindowStatusBarDefault.Background = SystemColors.Control;
			palette.MainWindowStatusBarDefault.Text = SystemColors.ControlText;
		}

		#region Factories
		private class Factory : DockPanelExtender.IDockPaneCaptionFactory, DockPanelExtender.IDockPaneStripFactory,
			DockPanelExtender.IAutoHideStripFactory, DockPanelExtender.IAutoHideWindowFactory,
			DockPanelExtender.IDockPaneSplitterControlFactory, DockPanelExtender.IWindowSplitterControlFactory,
			DockPanelExtender.IDockWindowFactory, DockPanelExtender.IDockOutlineFactory,
			DockPanelExtender.IDockIndicatorFactory, DockPanelExtender.IPaneIndicatorFactory,
			DockPanelExtender.IPanelIndicatorFactory
		{
			public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) { return new Caption(pane); }
			public DockPaneStripBase CreateDockPaneStrip(DockPane pane) { return new Strip(pane); }
			public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) { return new AutoHideStrip(panel); }
			public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) { return new DockPanel.AutoHideWindowControl(panel); }
			public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) { return new DockPane.SplitterControlBase(pane); }
			public SplitterBase CreateSplitterControl(ISplitterHost host) { return new WindowSplitter(host); }
			public DockWindow CreateDockWindow(DockPanel panel, DockState state) { return new PlainDockWindow(panel, state); }
			public DockOutlineBase CreateDockOutline() { return new Outline(); }
			public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler handler) { return new DockPanel.DockDragHandler.DockIndicator(handler); }
			public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) { return new PaneIndicator(); }
			public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) { return new PanelIndicator(style); }
		}
		#endregion

		#region Caption
		/// <summary>
		/// The title bar of a tool window pane: its text and a close box on the right.
		/// </summary>
		private class Caption : DockPaneCaptionBase
		{
			public Caption(DockPane pane) : base(pane)
			{
				SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			}

			protected override int MeasureHeight()
			{
				return Font.Height + 6;
			}

			/// <summary>
			/// The caption has only this close box; the theme packages' captions also carry
			/// auto-hide and options buttons.
			/// </summary>
			private Rectangle CloseBox
			{
				get { return new Rectangle(ClientRectangle.Right - Height, 0, Height, Height); }
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				bool active = DockPane.IsActivated;
				Color back = active ? SystemColors.ActiveCaption : SystemColors.InactiveCaption;
				Color text = active ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText;
				using (Brush brush = new SolidBrush(back))
					e.Graphics.FillRectangle(brush, ClientRectangle);
				string title = DockPane.CaptionText;
				Rectangle textBounds = new Rectangle(3, 0, Width - Height - 3, Height);
				TextRenderer.DrawText(e.Graphics, title, Font, textBounds, text, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
				if (DockPane.ActiveContent != null && DockPane.ActiveContent.DockHandler.CloseButtonVisible)
				{
					Rectangle box = CloseBox;
					box.Inflate(-5, -5);
					using (Pen pen = new Pen(text, 2))
					{
						e.Graphics.DrawLine(pen, box.Left, box.Top, box.Right, box.Bottom);
						e.Graphics.DrawLine(pen, box.Left, box.Bottom, box.Right, box.Top);
					}
				}
			}

			protected override void OnMouseUp(MouseEventArgs e)
			{
				if (e.Button == MouseButtons.Left && CloseBox.Contains(e.Location) && DockPane.ActiveContent != null
					&& DockPane.ActiveContent.DockHandler.CloseButtonVisible)
				{
					DockPane.CloseActiveContent();
					return;
				}
				base.OnMouseUp(e);
			}

			protected override void OnRefreshChanges()
			{
				Invalidate();
			}
		}
		#endregion

		#region Strip
		/// <summary>
		/// The tabs of a pane: documents on top, tool windows below.
		/// </summary>
		private class Strip : DockPaneStripBase
		{
			public Strip(DockPane pane) : base(pane)
			{
				SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			}

			protected override int MeasureHeight()
			{
				// A single tool window shows no tab.
				if (Appearance == DockPane.AppearanceStyle.ToolWindow && Tabs.Count <= 1)
					return 0;
				return Font.Height + 8;
			}

			private List<Rectangle> Layout()
			{
				List<Rectangle> result = new List<Rectangle>();
				int x = 2;
				using (Graphics g = CreateGraphics())
				{
					for (int i = 0; i < Tabs.Count; i++)
					{
						int width = TextRenderer.MeasureText(g, Tabs[i].Content.DockHandler.TabText ?? "", Font).Width + 12;
						result.Add(new Rectangle(x, 0, width, Height - 1));
						x += width;
					}
				}
				return result;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				e.Graphics.Clear(SystemColors.Control);
				List<Rectangle> tabs = Layout();
				for (int i = 0; i < tabs.Count; i++)
				{
					bool active = Tabs[i].Content == DockPane.ActiveContent;
					Rectangle bounds = tabs[i];
					using (Brush brush = new SolidBrush(active ? SystemColors.Window : SystemColors.ControlLight))
						e.Graphics.FillRectangle(brush, bounds);
					e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds);
					TextRenderer.DrawText(e.Graphics, Tabs[i].Content.DockHandler.TabText, Font, bounds, SystemColors.ControlText,
						TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
				}
			}

			/// <summary>
			/// Only repaints, with no scrolling, while the theme packages scroll the tab strip
			/// until the tab is in view.
			/// </summary>
			protected override void EnsureTabVisible(IDockContent content)
			{
				Invalidate();
			}

			protected override int HitTest(Point point)
			{
				List<Rectangle> tabs = Layout();
				for (int i = 0; i < tabs.Count; i++)
				{
					if (tabs[i].Contains(point))
						return i;
				}
				return -1;
			}

			/// <summary>
			/// Outlines the whole pane for every index, while the theme packages trace the outline
			/// of the tab itself.
			/// </summary>
			public override GraphicsPath GetOutline(int index)
			{
				GraphicsPath path = new GraphicsPath();
				Rectangle pane = DockPane.DisplayingRectangle;
				path.AddRectangle(DockPane.RectangleToScreen(pane));
				return path;
			}

			protected override Rectangle GetTabBounds(Tab tab)
			{
				int index = Tabs.IndexOf(tab);
				List<Rectangle> tabs = Layout();
				return index < 0 || index >= tabs.Count ? Rectangle.Empty : tabs[index];
			}

			protected override void OnRefreshChanges()
			{
				Invalidate();
			}
		}
		#endregion

		#region Auto-hide, windows, splitters and drag feedback
		/// <summary>
		/// The strip of auto-hidden panes: their titles along the edge.
		/// </summary>
		private class AutoHideStrip : AutoHideStripBase
		{
			public AutoHideStrip(DockPanel panel) : base(panel)
			{
			}

			protected override int MeasureHeight()
			{
				return Font.Height + 6;
			}

			protected override void OnLayout(LayoutEventArgs e)
			{
				base.OnLayout(e);
				// Mono does not clip a control to its Region: the strip, laid over the whole panel,
				// would hide the dock windows below it, so it shows only while a pane is auto-hidden.
				Visible = PanesTop.Count + PanesBottom.Count + PanesLeft.Count + PanesRight.Count > 0;
			}

			/// <summary>
			/// Always null, so a click on the auto-hide strip slides out no pane; the theme
			/// packages return the content whose tab is under the point.
			/// </summary>
			protected override IDockContent HitTest(Point point)
			{
				return null;
			}

			/// <summary>
			/// Empty for every tab, while the theme packages give each auto-hide tab its bounds.
			/// </summary>
			protected override Rectangle GetTabBounds(Tab tab)
			{
				return Rectangle.Empty;
			}
		}

		private class PlainDockWindow : DockWindow
		{
			public PlainDockWindow(DockPanel panel, DockState state) : base(panel, state)
			{
			}
		}

		/// <summary>
		/// The splitter between a dock window and the documents: dragging it resizes the window.
		/// </summary>
		private class WindowSplitter : SplitterBase
		{
			private ISplitterHost host;

			public WindowSplitter(ISplitterHost host)
			{
				this.host = host;
				BackColor = SystemColors.Control;
			}

			protected override int SplitterSize
			{
				get { return host.IsDockWindow ? host.DockPanel.Theme.Measures.SplitterSize : host.DockPanel.Theme.Measures.AutoHideSplitterSize; }
			}

			protected override void StartDrag()
			{
				ISplitterDragSource source = Parent as ISplitterDragSource;
				if (source != null)
					host.DockPanel.BeginDrag(source, Parent.RectangleToScreen(Bounds));
			}
		}

		/// <summary>
		/// The outline of where a dragged pane would land: a translucent form over that area.
		/// </summary>
		private class Outline : DockOutlineBase
		{
			private Form form;

			protected override void OnShow()
			{
				if (form == null)
				{
					form = new Form();
					form.FormBorderStyle = FormBorderStyle.None;
					form.ShowInTaskbar = false;
					form.StartPosition = FormStartPosition.Manual;
					form.BackColor = SystemColors.Highlight;
					form.Opacity = 0.4;
				}
				Rectangle bounds = FloatWindowBounds;
				if (DockTo is DockPane)
					bounds = ((DockPane)DockTo).RectangleToScreen(((DockPane)DockTo).ClientRectangle);
				else if (DockTo is DockPanel)
					bounds = ((DockPanel)DockTo).RectangleToScreen(((DockPanel)DockTo).DocumentWindowBounds);
				form.Bounds = bounds;
				form.Show();
			}

			protected override void OnClose()
			{
				if (form != null)
					form.Hide();
			}
		}

		/// <summary>
		/// Zero-sized, and HitTest always answers None, so dragging over a pane offers no guide to
		/// dock by; the theme packages show a cross of dock buttons and answer the side under the
		/// pointer.
		/// </summary>
		private class PaneIndicator : DockPanel.IPaneIndicator
		{
			private Point location;
			private bool visible;
			private DockStyle status = DockStyle.None;

			public Point Location { get { return location; } set { location = value; } }
			public bool Visible { get { return visible; } set { visible = value; } }
			public int Left { get { return location.X; } }
			public int Top { get { return location.Y; } }
			public int Right { get { return location.X + Width; } }
			public int Bottom { get { return location.Y + Height; } }
			public Rectangle ClientRectangle { get { return new Rectangle(0, 0, Width, Height); } }
			public int Width { get { return 0; } }
			public int Height { get { return 0; } }
			public GraphicsPath DisplayingGraphicsPath { get { return new GraphicsPath(); } }
			public DockStyle Status { get { return status; } set { status = value; } }

			public DockStyle HitTest(Point pt)
			{
				return DockStyle.None;
			}
		}

		/// <summary>
		/// Zero-sized like the pane indicator, and HitTest always answers None, so no panel-edge
		/// guide docks anything; the theme packages draw a button for each edge.
		/// </summary>
		private class PanelIndicator : DockPanel.IPanelIndicator
		{
			private Point location;
			private bool visible;
			private DockStyle status = DockStyle.None;

			/// <summary>
			/// The dock style the theme packages draw the button for is ignored here.
			/// </summary>
			public PanelIndicator(DockStyle style)
			{
			}

			public Point Location { get { return location; } set { location = value; } }
			public bool Visible { get { return visible; } set { visible = value; } }
			public Rectangle Bounds { get { return new Rectangle(location, Size.Empty); } }
			public int Width { get { return 0; } }
			public int Height { get { return 0; } }
			public DockStyle Status { get { return status; } set { status = value; } }

			public DockStyle HitTest(Point pt)
			{
				return DockStyle.None;
			}
		}

		private class PlainPaintingService : IPaintingService
		{
			public Pen GetPen(Color color, int thickness)
			{
				return new Pen(color, thickness);
			}

			public SolidBrush GetBrush(Color color)
			{
				return new SolidBrush(color);
			}

			public void CleanUp()
			{
			}
		}
		#endregion
	}
}
