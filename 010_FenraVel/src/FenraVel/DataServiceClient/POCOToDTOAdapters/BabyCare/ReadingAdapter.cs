/*
 * Maps a reading session between the sync service entity and the app model in both directions,
 * after the base child-activity adapter's mapping. Book titles are strings on the model and
 * ReadingBook rows on the service, linked to the session through ReadingId. ToDTO first queues
 * deletion of every existing book row and then queues a fresh row per title. Once the context is
 * saved, the model list fully replaces the stored one.
 */
using System.Collections.ObjectModel;
using System.Data.Services.Client;
using FenraVel.DataServiceClient.POCOToDTOAdapters.Base;
using FenraVel.Models.BabyCare;
using FenraVel.Models.Enums.BabyCare;

namespace FenraVel.DataServiceClient.POCOToDTOAdapters.BabyCare
{
    public class ReadingAdapter : BaseChildActivityAdapter<SyncService.Reading, Models.BabyCare.Reading>
    {
        public override void ToPOCO(SyncService.Reading fromValue, Models.BabyCare.Reading toValue)
        {
            base.ToPOCO(fromValue, toValue);

            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.WasAsleep = fromValue.WasAsleep;
            toValue.BabyMood = (BabyMoodEnum)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;

            // A null or empty book list on the DTO leaves BookTitles unchanged rather than
            // clearing it.
            if (fromValue.ReadingBooks != null && fromValue.ReadingBooks.Count > 0)
            {
                toValue.BookTitles = new ObservableCollection<string>();
                foreach (var book in fromValue.ReadingBooks)
                    toValue.BookTitles.Add(book.Title);
            }
        }

        public override void ToDTO(Models.BabyCare.Reading fromValue, SyncService.Reading toValue, SyncService.FenraVelEntities context)
        {
            base.ToDTO(fromValue, toValue, context);

            toValue.Id = fromValue.Id;
            toValue.SessionLengthInSeconds = fromValue.SessionLengthInSeconds;
            toValue.WasAsleep = fromValue.WasAsleep;
            toValue.BabyMood = (decimal)fromValue.BabyMood;
            toValue.Comment = fromValue.Comment;
            if (toValue.ReadingBooks.Count > 0)
            {
                foreach (var book in toValue.ReadingBooks)
                    context.DeleteObject(book);
            }

            if (fromValue.BookTitles != null && fromValue.BookTitles.Count > 0)
            {
                foreach (var book in fromValue.BookTitles)
                {
                    // Titles are not deduplicated, so two equal titles in the model list give two
                    // separate rows.
                    var readingBook = new SyncService.ReadingBook { Title = book, ReadingId = fromValue.Id };
                    context.AddToReadingBooks(readingBook);
                    context.UpdateObject(readingBook);
                }
            }
        }
    }
}
