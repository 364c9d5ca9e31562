/*
 * Hosts a protocol editor with a small viewer bound to it, plus header and bottom-row controls
 * that drive the editor. Name edits are not typed here: the screen records the edit kind and
 * target in the shared EditProtocolContext and queues EditProtocolProperties. When the screen is
 * switched back to, UpdateScreen applies context["EditText"] through the matching editor setter.
 * Save and Cancel first run Check, which stores the editor's protocol and a modified flag in the
 * context, then queue their event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;



namespace GardeMex
{
	public class ProtocolEditorScreen : FullScreenControl
	{
		/// <summary>
		/// Built in the constructor rather than by the designer, so it exists only after
		/// InitializeComponent has run.
		/// </summary>
		MobileUI.FluidProtocolEditor editor;
		MobileUI.FluidProtocolViewer viewer;

		private System.ComponentModel.IContainer components;
		private MobileUI.FluidLabel protocolNameLabel;
		private System.Windows.Forms.Panel panel1;
		private MobileUI.FluidLabel editRampRateLabel;
		private MobileUI.FluidLabel saveButton;
		private MobileUI.FluidLabel cancelButton;
		private MobileUI.FluidLabel toggleInsertModeButton;
		private MobileUI.FluidLabel redoButton;
		private MobileUI.FluidLabel undoButton;

		public ProtocolEditorScreen()
		{
			InitializeComponent();

			editor = new MobileUI.FluidProtocolEditor();
			editor.Size = new Size(640, 330);
			editor.Location = new Point(0, 50);
			Controls.Add(editor);

			// The viewer takes the editor in its constructor, so it must be created after it.
			viewer = new MobileUI.FluidProtocolViewer(editor);
			viewer.Size = new Size(254, 94);
			viewer.Location = new Point(0, 386);
			viewer.DisplayBounds = new Rectangle(6, 6, 230, 86);
			viewer.BackgroundBitmap = Properties.Resources.protocol_editor_left_bottom;
			Controls.Add(viewer);

			editor.EditSegmentName += new EventHandler<MobileUI.EditSegmentNameEventArgs>(editor_EditSegmentName);
			editor.EditSliceName += new EventHandler<MobileUI.EditSliceNameEventArgs>(editor_EditSliceName);
			// ActionDone is the only place button states are refreshed, so undo, redo, save and
			// the labels follow each editor action.
			editor.ActionDone += new EventHandler(editor_ActionDone);
		}

		private void protocolNameLabel_Click(object sender, EventArgs e)
		{
			// UpdateScreen reads Action on return to decide which editor setter receives the
			// edited text.
			context.EditProtocolContext.Action = EditProtocolContext.EditAction.ProtocolName;
			context.EditProtocolContext.EditProtocolName = editor.ProtocolInfo.Name;
			context.Executor.QueueEvent(GUIEvents.EditProtocolProperties);
		}

		private void editor_EditSliceName(object sender, MobileUI.EditSliceNameEventArgs e)
		{
			context.EditProtocolContext.Action = EditProtocolContext.EditAction.SliceName;
			// Both slice and segment are stored because SetSliceName needs the pair to locate the
			// slice.
			context.EditProtocolContext.EditSlice = e.Slice;
			context.EditProtocolContext.EditSegment = e.Segment;

			context.Executor.QueueEvent(GUIEvents.EditProtocolProperties);
		}

		private void editor_EditSegmentName(object sender, MobileUI.EditSegmentNameEventArgs e)
		{
			context.EditProtocolContext.Action = EditProtocolContext.EditAction.SegmentName;
			context.EditProtocolContext.EditSegment = e.Segment;

			context.Executor.QueueEvent(GUIEvents.EditProtocolProperties);
		}

		private void editor_ActionDone(object sender, EventArgs e)
		{
			UpdateButtonStates();
		}

		private void UpdateButtonStates()
		{
			undoButton.Enabled = editor.CanUndo;
			redoButton.Enabled = editor.CanRedo;
			// Save needs the editor unlocked and a non-empty undo history; Cancel needs only the
			// unlock.
			saveButton.Enabled = !editor.Lock && editor.CanUndo;
			cancelButton.Enabled = !editor.Lock;
			MobileUI.ProtocolRampRate rampRate = editor.ProtocolRampRate;
			// With no ramp rate selected the label is blanked.
			editRampRateLabel.Text = (rampRate != null) ? rampRate.Name : "";
			protocolNameLabel.Text = editor.ProtocolInfo.Name;
		}

		public override void ShowScreen()
		{
			base.ShowScreen();
			// Ramp rates are pushed to the editor on every show, after the base class has run.
			editor.SetRampRates(context.RampRatesConfiguration.Rates);
		}

		public override void UpdateScreen(bool isSwitching)
		{
			// Edits are applied only on a screen switch and only while the context holds a
			// protocol.
			if (isSwitching && context.EditProtocolContext.Protocol != null)
			{
				switch (context.EditProtocolContext.Action)
				{
					case EditProtocolContext.EditAction.SegmentName:
						// EditText is cast to string, so a non-string value throws
						// InvalidCastException here.
						editor.SetSegmentName(context.EditProtocolContext.EditSegment, (string)context["EditText"]);
						break;
					case EditProtocolContext.EditAction.SliceName:
						editor.SetSliceName(context.EditProtocolContext.EditSegment, context.EditProtocolContext.EditSlice, (string)context["EditText"]);
						break;
					case EditProtocolContext.EditAction.ProtocolName:
						editor.SetProtocolName((string)context["EditText"]);
						break;
					case EditProtocolContext.EditAction.Protocol:
						LoadProtocol(context.EditProtocolContext.Protocol);
						break;
				}
				// Resetting to None stops a later switch from reapplying the same edit.
				context.EditProtocolContext.Action = EditProtocolContext.EditAction.None;
			}
		}

		void LoadProtocol(Protocol info)
		{
			// The editor is given the result of Clone rather than the context's Protocol, which
			// Check later uses as the baseline.
			editor.LoadProtocol(info.Clone(), false);
			protocolNameLabel.Text = info.Name;
		}

		Protocol GetEditedProtocol()
		{
			Protocol info = editor.ProtocolInfo as Protocol;
			// If the editor's ProtocolInfo is not a Protocol, an empty Protocol is returned and
			// compared instead.
			return (info != null) ? info : new Protocol();
		}

		/// <summary>
		/// Compares segment count and ramp rate, then each segment's name, repeats and slice count,
		/// then each slice's name, duration and temperature; e.g. two protocols with 3 segments
		/// differing only in segment 2's repeats (2 versus 3) set IsProtocolModified true.
		/// </summary>
		void Check()
		{
			context.EditProtocolContext.EditedProtocol = GetEditedProtocol();
			bool edited = false;
			if (context.EditProtocolContext.EditedProtocol.Segments.Count != context.EditProtocolContext.Protocol.Segments.Count ||
				context.EditProtocolContext.EditedProtocol.RampRate != context.EditProtocolContext.Protocol.RampRate)
			{
				edited = true;
			}
			else
			{
				for (int i = 0; i < context.EditProtocolContext.Protocol.Segments.Count; i++)
				{
					MobileUI.ProtocolSegmentInfo segment = context.EditProtocolContext.Protocol.Segments[i];
					MobileUI.ProtocolSegmentInfo editedSegment = context.EditProtocolContext.EditedProtocol.Segments[i];
					if (segment.Name != editedSegment.Name || segment.Repeats != editedSegment.Repeats ||
						segment.Slices.Count != editedSegment.Slices.Count)
					{
						edited = true;
						break;
					}
					// A break here leaves only the slice loop; the segment loop keeps running, but
					// edited stays true.
					for (int j = 0; j < segment.Slices.Count; j++)
					{
						MobileUI.ProtocolSliceInfo slice = segment.Slices[j];
						MobileUI.ProtocolSliceInfo editedSlice = editedSegment.Slices[j];
						if (slice.Name != editedSlice.Name || slice.Duration != editedSlice.Duration || slice.Temperature != editedSlice.Temperature)
						{
							edited = true;
							break;
						}
					}
				}
			}
			context.EditProtocolContext.IsProtocolModified = edited;
		}

		private void toggleInsertModeButton_Click(object sender, EventArgs e)
		{
			editor.InsertMode = !editor.InsertMode;
		}

		private void undoButton_Click(object sender, EventArgs e)
		{
			editor.Undo();
		}

		private void redoButton_Click(object sender, EventArgs e)
		{
			editor.Redo();
		}

		private void saveButton_Click(object sender, EventArgs e)
		{
			// Check runs first so EditedProtocol and IsProtocolModified are set before the queued
			// event is handled.
			Check();
			context.Executor.QueueEvent(GUIEvents.SaveProtocol);
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			// Cancel also runs Check, so the modified flag is available to whatever handles
			// Cancel.
			Check();
			context.Executor.QueueEvent(GUIEvents.Cancel);
		}

		private void editRampRateLabel_Click(object sender, EventArgs e)
		{
			editor.EditRampRate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Lays out the header (name label, ramp-rate label, 4-pixel strip at y 44) and the bottom
		/// button row at y 406; the constructor fits the editor and viewer between them.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtocolEditorScreen));
			this.panel1 = new System.Windows.Forms.Panel();
			this.editRampRateLabel = new MobileUI.FluidLabel();
			this.protocolNameLabel = new MobileUI.FluidLabel();
			this.saveButton = new MobileUI.FluidLabel();
			this.cancelButton = new MobileUI.FluidLabel();
			this.toggleInsertModeButton = new MobileUI.FluidLabel();
			this.redoButton = new MobileUI.FluidLabel();
			this.undoButton = new MobileUI.FluidLabel();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(71)), ((System.Byte)(148)));
			this.panel1.Location = new System.Drawing.Point(0, 44);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(640, 4);
			// 
			// editRampRateLabel
			// 
			this.editRampRateLabel.BackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("editRampRateLabel.BackgroundImage")));
			this.editRampRateLabel.DisabledBackgroundImage = null;
			this.editRampRateLabel.FitBackgroundImage = true;
			this.editRampRateLabel.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
			this.editRampRateLabel.HorizontalAlignment = System.Drawing.StringAlignment.Center;
			this.editRampRateLabel.IsError = false;
			this.editRampRateLabel.Location = new System.Drawing.Point(520, 3);
			this.editRampRateLabel.Name = "editRampRateLabel";
			this.editRampRateLabel.PressedBackgroundImage = null;
			this.editRampRateLabel.Size = new System.Drawing.Size(120, 39);
			this.editRampRateLabel.TabIndex = 4;
			this.editRampRateLabel.Text = "Normal";
			this.editRampRateLabel.UseForeColor = false;
			this.editRampRateLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
			this.editRampRateLabel.Click += new System.EventHandler(this.editRampRateLabel_Click);
			// 
			// protocolNameLabel
			// 
			this.protocolNameLabel.BackColor = System.Drawing.Color.White;
			this.protocolNameLabel.BackgroundImage = null;
			this.protocolNameLabel.DisabledBackgroundImage = null;
			this.protocolNameLabel.FitBackgroundImage = false;
			this.protocolNameLabel.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.protocolNameLabel.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.protocolNameLabel.IsError = false;
			this.protocolNameLabel.Location = new System.Drawing.Point(14, 4);
			this.protocolNameLabel.Name = "protocolNameLabel";
			this.protocolNameLabel.PressedBackgroundImage = null;
			this.protocolNameLabel.Size = new System.Drawing.Size(500, 38);
			this.protocolNameLabel.TabIndex = 0;
			this.protocolNameLabel.Text = "Protocol name";
			this.protocolNameLabel.UseForeColor = false;
			this.protocolNameLabel.VerticalAlignment = System.Drawing.StringAlignment.Center;
			this.protocolNameLabel.Click += new System.EventHandler(this.protocolNameLabel_Click);
			// 
			// saveButton
			// 
			this.saveButton.BackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("saveButton.BackgroundImage")));
			this.saveButton.DisabledBackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("saveButton.DisabledBackgroundImage")));
			this.saveButton.FitBackgroundImage = false;
			this.saveButton.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.saveButton.IsError = false;
			this.saveButton.Location = new System.Drawing.Point(554, 406);
			this.saveButton.Name = "saveButton";
			this.saveButton.PressedBackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("saveButton.PressedBackgroundImage")));
			this.saveButton.Size = new System.Drawing.Size(86, 74);
			this.saveButton.TabIndex = 6;
			this.saveButton.UseForeColor = false;
			this.saveButton.VerticalAlignment = System.Drawing.StringAlignment.Near;
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.BackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("cancelButton.BackgroundImage")));
			this.cancelButton.DisabledBackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("cancelButton.DisabledBackgroundImage")));
			this.cancelButton.FitBackgroundImage = false;
			this.cancelButton.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.cancelButton.IsError = false;
			this.cancelButton.Location = new System.Drawing.Point(461, 406);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.PressedBackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("cancelButton.PressedBackgroundImage")));
			this.cancelButton.Size = new System.Drawing.Size(93, 74);
			this.cancelButton.TabIndex = 7;
			this.cancelButton.UseForeColor = false;
			this.cancelButton.VerticalAlignment = System.Drawing.StringAlignment.Near;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// toggleInsertModeButton
			// 
			this.toggleInsertModeButton.BackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("toggleInsertModeButton.BackgroundImage")));
			this.toggleInsertModeButton.DisabledBackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("toggleInsertModeButton.DisabledBackgroundImage")));
			this.toggleInsertModeButton.FitBackgroundImage = false;
			this.toggleInsertModeButton.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.toggleInsertModeButton.IsError = false;
			this.toggleInsertModeButton.Location = new System.Drawing.Point(370, 406);
			this.toggleInsertModeButton.Name = "toggleInsertModeButton";
			this.toggleInsertModeButton.PressedBackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("toggleInsertModeButton.PressedBackgroundImage")));
			this.toggleInsertModeButton.Size = new System.Drawing.Size(91, 74);
			this.toggleInsertModeButton.TabIndex = 8;
			this.toggleInsertModeButton.UseForeColor = false;
			this.toggleInsertModeButton.VerticalAlignment = System.Drawing.StringAlignment.Near;
			this.toggleInsertModeButton.Click += new System.EventHandler(this.toggleInsertModeButton_Click);
			// 
			// redoButton
			// 
			this.redoButton.BackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("redoButton.BackgroundImage")));
			this.redoButton.DisabledBackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("redoButton.DisabledBackgroundImage")));
			this.redoButton.FitBackgroundImage = false;
			this.redoButton.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.redoButton.IsError = false;
			this.redoButton.Location = new System.Drawing.Point(314, 406);
			this.redoButton.Name = "redoButton";
			this.redoButton.PressedBackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("redoButton.PressedBackgroundImage")));
			this.redoButton.Size = new System.Drawing.Size(56, 74);
			this.redoButton.TabIndex = 9;
			this.redoButton.UseForeColor = false;
			this.redoButton.VerticalAlignment = System.Drawing.StringAlignment.Near;
			this.redoButton.Click += new System.EventHandler(this.redoButton_Click);
			// 
			// undoButton
			// 
			this.undoButton.BackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("undoButton.BackgroundImage")));
			this.undoButton.DisabledBackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("undoButton.DisabledBackgroundImage")));
			this.undoButton.FitBackgroundImage = false;
			this.undoButton.HorizontalAlignment = System.Drawing.StringAlignment.Near;
			this.undoButton.IsError = false;
			this.undoButton.Location = new System.Drawing.Point(254, 406);
			this.undoButton.Name = "undoButton";
			this.undoButton.PressedBackgroundImage = ((System.Drawing.Bitmap)(resources.GetObject("undoButton.PressedBackgroundImage")));
			this.undoButton.Size = new System.Drawing.Size(60, 74);
			this.undoButton.TabIndex = 10;
			this.undoButton.UseForeColor = false;
			this.undoButton.VerticalAlignment = System.Drawing.StringAlignment.Near;
			this.undoButton.Click += new System.EventHandler(this.undoButton_Click);
			// 
			// ProtocolEditorScreen
			// 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.undoButton);
			this.Controls.Add(this.redoButton);
			this.Controls.Add(this.toggleInsertModeButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.editRampRateLabel);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.protocolNameLabel);
			this.Name = "ProtocolEditorScreen";
			this.Size = new System.Drawing.Size(640, 480);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
