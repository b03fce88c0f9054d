/*
 * Lets combo boxes sit inline in a rich text box and be moved there by drag and drop.
 * AddComboBoxToRichTextBox puts each combo box in its own paragraph and hooks its mouse handlers.
 * A press records _startPoint, and moving past the system drag distance starts a move drag whose
 * payload is the combo box itself. On drop, the rich text box detaches the combo box from its old
 * parent and appends it to the paragraph under the drop point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace RalreLia.Wpf.View.Administration.Controls.PageDesigner;
/// <summary>
/// The text input with the keywords that can be dragged.
/// </summary>
public partial class TextWithKeywordsControl : UserControl
{
	/// <summary>
	/// Position of the last left-button press relative to the window root; the move handler
	/// measures drag distance from it.
	/// </summary>
	private Point _startPoint;
	/// <summary>
	/// Initializes a new instance of the TextWithKeywordsControl class.
	/// </summary>
	public TextWithKeywordsControl()
	{
		InitializeComponent();
	}

	private void RichTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		_startPoint = e.GetPosition(null);
	}

	private void RichTextBox_PreviewDragOver(object sender, DragEventArgs e)
	{
		if (e.Data.GetDataPresent(typeof(ComboBox)))
		{
			e.Effects = DragDropEffects.Move;
		}
		else
		{
			e.Effects = DragDropEffects.None;
		}
		// Handling the preview event keeps the rich text box's own drag logic from replacing this
		// effect.
		e.Handled = true;
	}

	private void RichTextBox_PreviewDrop(object sender, DragEventArgs e)
	{
		if (e.Data.GetDataPresent(typeof(ComboBox)))
		{
			var comboBox = e.Data.GetData(typeof(ComboBox)) as ComboBox;
			if (comboBox != null)
			{
				var position = e.GetPosition(richTextBox);
				// An element can have only one parent, so it must be released from its panel or
				// old container before a new InlineUIContainer can wrap it.
				var parent = VisualTreeHelper.GetParent(comboBox) as Panel;
				parent?.Children.Remove(comboBox);
				if (comboBox.Parent is InlineUIContainer oldContainer)
				{
					oldContainer.Child = null;
					oldContainer.SiblingInlines?.Remove(oldContainer);
				}

				var inlineUIContainer = new InlineUIContainer(comboBox);
				var textPointer = richTextBox.GetPositionFromPoint(position, true);
				if (textPointer != null)
				{
					// The combo box is appended at the end of the paragraph, not at the exact drop
					// offset.
					var paragraph = textPointer.Paragraph ?? new Paragraph();
					paragraph.Inlines.Add(inlineUIContainer);
					if (textPointer.Paragraph == null)
					{
						richTextBox.Document.Blocks.Add(paragraph);
					}
				}
			}
		}
	}

	/// <summary>
	/// Add the <see cref="ComboBox"/> to this <see cref="TextWithKeywordsControl"/>
	/// </summary>
	/// <param name="comboBox">The <see cref="ComboBox"/> to add.</param>
	public void AddComboBoxToRichTextBox(ComboBox comboBox)
	{
		comboBox.PreviewMouseLeftButtonDown += ComboBox_PreviewMouseLeftButtonDown;
		comboBox.PreviewMouseMove += ComboBox_PreviewMouseMove;
		var inlineUIContainer = new InlineUIContainer(comboBox);
		richTextBox.Document.Blocks.Add(new Paragraph(inlineUIContainer));
	}

	private void ComboBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		_startPoint = e.GetPosition(null);
	}

	private void ComboBox_PreviewMouseMove(object sender, MouseEventArgs e)
	{
		if (sender is ComboBox comboBox && e.LeftButton == MouseButtonState.Pressed)
		{
			var mousePos = e.GetPosition(null);
			var diff = mousePos - _startPoint;

			// Example: with both thresholds at 4, a move of 3 right and 5 down starts a drag;
			// smaller moves stay ordinary clicks.
			if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
				Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
			{
				// The combo box is both source and data, which is why the drop handlers look for
				// typeof(ComboBox).
				DragDrop.DoDragDrop(comboBox, comboBox, DragDropEffects.Move);
			}
		}
	}
}
