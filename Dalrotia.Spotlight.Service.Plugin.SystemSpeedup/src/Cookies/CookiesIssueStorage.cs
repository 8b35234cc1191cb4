/*
 * Groups detected cookie entries by category, keyed by an id hashed from the category name, and
 * summarizes each group for display. Add derives the id, creates the group in Detected state on
 * first use, and appends the entry. ToDetailsList yields one BrowserCookiesDetail per group,
 * counting only the entries whose Resolved status passes the caller's filter. Serialization goes
 * through the dictionary's own serialization constructor.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies
{
   [Serializable]
   public class CookiesIssueStorage: Dictionary<string, CookiesIssueStorageItem>
   {
      /// <summary>
      /// Field initializers run in both constructors, so a deserialized storage also has a
      /// generator for Add.
      /// </summary>
      private readonly UniqueIdGenerator _idGenerator = new UniqueIdGenerator("CookieCat");

      public CookiesIssueStorage()
         : base()
      {
      }

      protected CookiesIssueStorage(SerializationInfo info, StreamingContext context)
         : base(info, context)
      {
      }

      public IEnumerable<BrowserCookiesDetail> ToDetailsList(Func<ResolveStatus, bool> showItem)
      {
         var result = new List<BrowserCookiesDetail>();
         foreach (var key in this.Keys)
         {
            // The key passed is the hashed id, not the readable name. With a filter that accepts
            // every status, as CookiesLimiter.ShowScanned does, a group of 3 entries reports 3.
            result.Add(new BrowserCookiesDetail(key, this[key].State, this[key].CategoryName, (ulong)this[key].Entries.Count(e => showItem(e.Resolved))));
         }

         return result;
      }

      /// <summary>
      /// This overloads the dictionary's Add by entry type; callers pass the readable category, and
      /// all entries hashed to one id share a group.
      /// </summary>
      public void Add(string category, CookiesIssueStorageItemEntry item)
      {
         string categoryId = _idGenerator.Hash(category);
         if (!this.ContainsKey(categoryId))
         {
            // 100 is only the list's initial capacity, not a cap on entries per category.
            this.Add(categoryId, new CookiesIssueStorageItem() { CategoryName = category, State = State.Detected, Entries = new List<CookiesIssueStorageItemEntry>(100) });
         }
         this[categoryId].Entries.Add(item);
      }
   }

   /// <summary>
   /// One category's group: its display name, state and the entries collected for it.
   /// </summary>
   public class CookiesIssueStorageItem
   {
      public string CategoryName { get; set; }

      public State State { get; set; }

      public List<CookiesIssueStorageItemEntry> Entries { get; set; }

   }

   /// <summary>
   /// One detected cookie together with its id and how far its resolution got.
   /// </summary>
   public class CookiesIssueStorageItemEntry
   {
      public string Id { get; set; }

      public CookieInfo Cookie { get; set; }

      public ResolveStatus Resolved { get; set; }
   }
}
