/*
 * A tappable frame that shows a note's title, or its message when the title is empty, with its
 * icons and a background taken from the note colour. SetNote stores the note. Until it is called,
 * taps are ignored; afterwards a tap animates and pushes the note editor for that note's Id.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LannoTix.Converters;
using LannoTix.Helpers;
using LannoTix.Interfaces.Api;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Models;
using LannoTix.Models.Local;
using LannoTix.Services;
using LannoTix.Views.Xaml.Notes;

namespace LannoTix.Views.Xaml.Agenda.Header
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NoteHeaderSummaryView : Frame
	{
		private INote _note;

		public NoteHeaderSummaryView()
		{
			InitializeComponent();
		}

		public void SetNote(INote note,int maxLines)
		{
			_note = note;
			Label.MaxLines = maxLines;
			NoteSummary.Text =
				(!String.IsNullOrEmpty(note.Title) ? note.Title : note.Message);
			Icons.Text = IconsHelper.IntToIcon(note.Icons); 
			BackgroundColor = SlotColorBackgroundConverter.SlotColorToBackgroundColor(note.Color);
		}

		private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
		{
			if (_note == null)
			{
				return;
			}
			await AnimationHelper.TapButtonAnimation(sender);
			await Navigation.PushAsync(new CreateOrUpdateNoteView(_note.Id, false));
		}
	}

}
