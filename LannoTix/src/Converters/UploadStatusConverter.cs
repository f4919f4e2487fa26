/*
 * Turns an upload status into a short French label for Xamarin.Forms bindings. Several statuses
 * share one label, so the text shows a coarse stage rather than the exact value, and conversion
 * only goes from status to text.
 */
using System;
using System.Globalization;
using Mobile.Core.Models.Enums;
using Xamarin.Forms;

namespace LannoTix.Converters
{
  public class UploadStatusConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Null or non-status values give an empty string instead of throwing.
      if (value is UploadStatus uploadStatus)
      {
        // Statuses are grouped by what the user sees: Sent, Success and Done all give "Envoyé",
        // while CancelRequested keeps its own label to show that a cancel is still under way.
        switch (uploadStatus)
        {
          case UploadStatus.NotInitialize:
          case UploadStatus.WaitingForNetwork:
          case UploadStatus.Waiting:
            return "En attente.";
          case UploadStatus.Uploading:
          case UploadStatus.Sending:
            return "Envoi en cours...";
          case UploadStatus.Processing:
            return "Traitement en cours...";
          case UploadStatus.Sent:
          case UploadStatus.Success:
          case UploadStatus.Done:
            return "Envoyé";
          case UploadStatus.CancelRequested:
            return "Annulation en cours...";
          case UploadStatus.Canceled:
          case UploadStatus.Cancelled:
            return "Annulé";
          case UploadStatus.ErrorDuringSend:
          case UploadStatus.Aborted:
          case UploadStatus.Error:
            return "Erreur";
          case UploadStatus.SendLater:
            return "Envoi plus tard";
          // Every status needs a text here; new enum members otherwise throw.
          default:
            throw new ArgumentOutOfRangeException();
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Any binding that uses this converter must stay one-way, because writing a value back reaches
    /// this method and throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
