/*
 * Keeps an in-memory list of point-of-interest records and moves it to and from XML files, with
 * one store class for PointOfInterest3 entries gated by account settings and one for
 * PointOfInterest and PointOfInterest2 entries without that gate. Deletion is two-step: Delete,
 * DeleteAll and DeleteAllNumbered only flag entries as Deleted and stamp ModifiedDate in UTC, and
 * RemoveDeletedPointsOfInterest later drops the flagged entries. Load reads a file through
 * FromFile and appends its entries to the current list, while Save and SaveAs write the whole
 * store, flagged entries included. Edits and saves run under a lock object, whereas Load merges
 * under a lock on the store instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Garvelin.Components.Common;
using Garvelin.Core;

namespace Garvelin.RoutePlan
{
  using Garvelin.Common;
  using Garvelin.IO.Serialisation;

  [XmlRoot("PointsOfInterestStore")]
  public class PointsOfInterest3Store
  {
    /// <summary>
    /// Static, so one lock covers every PointsOfInterest3Store instance: a save on one store blocks
    /// edits to any other until the write finishes.
    /// </summary>
    static readonly object _saveLock = new object();

    [XmlAttribute("Version")]
    public int Version { get; set; }

    /// <summary>
    /// Serialised as an "error" element next to the list; nothing in this class sets or reads it.
    /// </summary>
    [XmlElement("error")]
    public string Error { get; set; }

    /// <summary>
    /// Created empty by the constructor, so a new store never has a null list; with a private
    /// setter, contents change only through the list itself or the methods below.
    /// </summary>
    [XmlArray("PointsOfInterest")]
    [XmlArrayItem("PointOfInterest3", typeof(PointOfInterest3))]
    public List<PointOfInterest3> PointsOfInterest { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="PointsOfInterest3Store"/> class.
    /// </summary>
    public PointsOfInterest3Store()
    {
      PointsOfInterest = new List<PointOfInterest3>();
    }

    /// <summary>
    /// Saves the specified path.
    /// </summary>
    /// <param name="path">The path.</param>
    public void Save(string path)
    {
      // With invalid account settings the call returns without writing and without logging.
      if (!SettingsAreValid())
        return;

      lock (_saveLock)
      {
        // A failure while writing is logged with the path and swallowed, so the caller cannot tell
        // whether the file was written; SaveAs lets exceptions escape instead.
        try
        {
          XmlSerialisationSupport.SerialiseToFile(this, path);
        }

        catch (Exception e)
        {
          Logging.Instance.LogError("PointsOfInterest3Store.Save()", e.Message);
          Logging.Instance.LogInformation("POI Store path = {0}", path);
        }
      }
    }

    /// <summary>
    /// Saves the store to the specified file.
    /// </summary>
    /// <param name="filename">The filename.</param>
    public void SaveAs(string filename)
    {
      if (!SettingsAreValid())
        return;

      lock (_saveLock)
      {
        // Creates the parent folder when missing so a first save to a new location succeeds;
        // creation or write errors reach the caller.
        var directory = Path.GetDirectoryName(filename);
        if (!Directory.Exists(directory))
          Directory.CreateDirectory(directory);

        XmlSerialisationSupport.SerialiseToFile(this, filename);
      }
    }

    /// <summary>
    /// Deserializes the store from the specified file.
    /// </summary>
    /// <param name="filename">The file.</param>
    /// <returns></returns>
    public static PointsOfInterest3Store FromFile(string filename)
    {
      // Invalid settings give an empty store without reading the file.
      if (!SettingsAreValid())
        return NewStoreForPlatform();

      lock (_saveLock)
      {
        if (File.Exists(filename))
        {
          try
          {
            // A missing file or a null result from the deserialiser both yield a fresh platform
            // store; a read or parse error is logged and rethrown.
            return XmlSerialisationSupport.DeserialiseFromFile<PointsOfInterest3Store>(filename) ?? NewStoreForPlatform();
          }
          catch (Exception e)
          {
            Logging.Instance.LogError("PointsOfInterest3Store.FromFile()", e.Message);
            throw;
          }
        }

        return NewStoreForPlatform();
      }
    }

    /// <summary>
    /// Creates a NewStoreForPlatform.
    /// </summary>
    /// <returns></returns>
    public static PointsOfInterest3Store NewStoreForPlatform()
    {
      var returnData = new PointsOfInterest3Store();

      // Only these two products get Version 3; every other product leaves Version at the int
      // default of 0.
      if (SettingsManager.Product == Product.iOSGarvelinPro
          || SettingsManager.Product == Product.MacOSGarvelinPro)
      {
        returnData.Version = 3;
      }

      return returnData;
    }

    /// <summary>
    /// Loads the specified filename.
    /// </summary>
    /// <param name="filename">The filename.</param>
    public void Load(string filename)
    {
      if (!SettingsAreValid())
        return;

      // FromFile takes the static lock itself and releases it before the merge below, which locks
      // this instance instead.
      var loadedStore = FromFile(filename);
      lock (this)
      {
        // Entries flagged Deleted in the file are skipped and the rest are appended as clones from
        // CloneWithCurrentGroup; there is no Contains check as in Add, so loading the same file
        // twice appends its entries twice.
        foreach (var poi in loadedStore.PointsOfInterest.Where(p => !p.Deleted))
          PointsOfInterest.Add(poi.CloneWithCurrentGroup());
      }
    }

    /// <summary>
    /// Adds the specified POI.
    /// </summary>
    /// <param name="poi">The POI.</param>
    public bool Add(PointOfInterest poi)
    {
      var returnValue = false;
      // Anything that is not a PointOfInterest3, null included, is ignored and returns false; true
      // means the entry was appended, and false also covers an equal entry already present.
      var poi3 = poi as PointOfInterest3;
      if (poi3 != null)
      {
        lock (_saveLock)
        {
          if (!PointsOfInterest.Contains(poi3))
          {
            PointsOfInterest.Add(poi3);
            returnValue = true;
          }
        }
      }
      return returnValue;
    }

    /// <summary>
    /// Deletes the specified POI.
    /// </summary>
    /// <param name="poi">The POI.</param>
    public void Delete(PointOfInterest poi)
    {
      // Only a PointOfInterest3 already in the list is flagged; it stays in the list until
      // RemoveDeletedPointsOfInterest runs, and a repeat call just refreshes ModifiedDate.
      var poi3 = poi as PointOfInterest3;
      if (poi3 != null)
      {
        lock (_saveLock)
        {
          if (PointsOfInterest.Contains(poi3))
          {
            poi3.Deleted = true;
            poi3.ModifiedDate = DateTime.UtcNow;
          }
        }
      }
    }

    /// <summary>
    /// Deletes all numbered points of interest.
    /// </summary>
    public void DeleteAllNumbered()
    {
      lock (_saveLock)
      {
        for (var i = 0; i < PointsOfInterest.Count; i++)
        {
          // Only entries whose TypeId is 9 are flagged; all others are left as they are.
          if (PointsOfInterest[i].TypeId != 9)
            continue;

          PointsOfInterest[i].Deleted = true;
          PointsOfInterest[i].ModifiedDate = DateTime.UtcNow;
        }
      }
    }

    /// <summary>
    /// Deletes all.
    /// </summary>
    public void DeleteAll()
    {
      lock (_saveLock)
      {
        for (var i = 0; i < PointsOfInterest.Count; i++)
        {
          PointsOfInterest[i].Deleted = true;
          PointsOfInterest[i].ModifiedDate = DateTime.UtcNow;
        }
      }
    }

    /// <summary>
    /// Removes the deleted points of interest.
    /// </summary>
    public void RemoveDeletedPointsOfInterest()
    {
      lock (_saveLock)
      {
        for (var i = 0; i < PointsOfInterest.Count; i++)
        {
          if (!PointsOfInterest[i].Deleted)
            continue;

          // The post-decrement steps back so the entry that slides into slot i is tested next: for
          // [A, B(deleted), C], removing B at i = 1 sets i to 0, and the loop increment returns to
          // 1 to test C.
          PointsOfInterest.RemoveAt(i--);
        }
      }
    }

    /// <summary>
    /// Removes the pois not in the operation.
    /// </summary>
    /// <param name="operationId">The operation ID.</param>
    public bool RemovePoisNotInOperation(int operationId)
    {
      var removedAny = false;

      lock (_saveLock)
      {
        // The ToList copy lets the loop remove from the list it filtered. Entries with OperationId
        // 0 always go, so for operationId 5 and entries with ids 5, 7 and 0 only the 5 survives,
        // and for operationId 0 every entry is removed.
        foreach (var poi in PointsOfInterest.Where(p => p.OperationId != operationId || p.OperationId == 0).ToList())
        {
          PointsOfInterest.Remove(poi);
          removedAny = true;
        }
      }

      return removedAny;
    }

    #region Static

    /// <summary>
    /// Determines whether GARVELIN settings are valid.
    /// </summary>
    static bool SettingsAreValid()
    {
      // MacOSPlanner is always valid; any other product needs a non-zero group id and a positive
      // user id.
      if (SettingsManager.Product == Product.MacOSPlanner)
        return true;

      if (SettingsManager.ThunderCloudGroupId == 0
        || SettingsManager.ThunderCloudUserId <= 0)
        return false;

      return true;
    }

    #endregion
  }


  /// <summary>
  /// Same store shape for PointOfInterest and PointOfInterest2 entries, without the settings check,
  /// with a per-instance lock, and using Type rather than TypeId for numbered deletion.
  /// </summary>
  public class PointsOfInterestStore
  {
    [XmlAttribute("Version")]
    public int Version { get; set; }

    /// <summary>
    /// Per instance, unlike the static lock in PointsOfInterest3Store, so two stores of this type
    /// never block each other.
    /// </summary>
    object _saveLock = new object();


    public PointsOfInterestStore()
    {
      PointsOfInterest = new List<PointOfInterest>();
    }

    /// <summary>
    /// Gets the points of interest.
    /// </summary>
    /// <value>The points of interest.</value>
    [XmlArray("PointsOfInterest")]
    [XmlArrayItem("PointOfInterest", typeof(PointOfInterest))]
    [XmlArrayItem("PointOfInterest2", typeof(PointOfInterest2))]
    public List<PointOfInterest> PointsOfInterest
    {
      get;
      private set;
    }

    public void Save(string path)
    {
      lock (_saveLock)
      {
        try
        {
          XmlSerialisationSupport.SerialiseToFile(this, path);
        }
        catch (Exception e)
        {
          Logging.Instance.LogError("PointsOfInterestStore.Save()", e.Message);
          Logging.Instance.LogInformation("POI Store path = {0}", path);
        }
      }
    }

    public void SaveAs(string filename)
    {
      lock (_saveLock)
      {
        var directory = Path.GetDirectoryName(filename);
        if (!Directory.Exists(directory))
          Directory.CreateDirectory(directory);

        XmlSerialisationSupport.SerialiseToFile(this, filename);
      }
    }

    public static PointsOfInterestStore FromFile(string filename)
    {
      // No lock and no error handling: a parse failure reaches the caller, while a missing file or
      // a null result gives a new store.
      return File.Exists(filename) 
        ? XmlSerialisationSupport.DeserialiseFromFile<PointsOfInterestStore>(filename) ?? NewStoreForPlatform() 
        : NewStoreForPlatform();
    }


    public static PointsOfInterestStore NewStoreForPlatform()
    {
      var returnData = new PointsOfInterestStore();
      if (SettingsManager.Product == Product.iOSGarvelinPro
        || SettingsManager.Product == Product.MacOSGarvelinPro)
        returnData.Version = 3;
      return returnData;
    }

    /// <summary>
    /// Loads the specified filename.
    /// </summary>
    /// <param name="filename">The filename.</param>
    public void Load(string filename)
    {
      // Unlike the PointOfInterest3 variant, every loaded entry is kept, including ones flagged
      // Deleted, and each is added as-is without cloning.
      var loadedStore = FromFile(filename);
      lock (this)
      {
        foreach (var poi in loadedStore.PointsOfInterest)
        {
          // Overwrites each loaded entry's ModifiedDate with the current UTC time, so modification
          // times from the file are not kept.
          poi.ModifiedDate = DateTime.UtcNow;
          PointsOfInterest.Add(poi);
        }
      }
    }

    public bool Add(PointOfInterest poi)
    {
      var returnValue = false;

      lock (_saveLock)
      {
        if (!PointsOfInterest.Contains(poi))
        {
          PointsOfInterest.Add(poi);
          returnValue = true;
        }
      }

      return returnValue;
    }

    public void Delete(PointOfInterest poi)
    {
      lock (_saveLock)
      {
        if (PointsOfInterest.Contains(poi))
        {
          poi.Deleted = true;
          poi.ModifiedDate = DateTime.UtcNow;
        }
      }
    }

    public void DeleteAllNumbered()
    {
      lock (_saveLock)
      {
        for (var i = 0; i < PointsOfInterest.Count; i++)
        {
          if (PointsOfInterest[i].Type != PointOfInterestType.Numbered)
            continue;

          PointsOfInterest[i].Deleted = true;
          PointsOfInterest[i].ModifiedDate = DateTime.UtcNow;
        }
      }
    }

    public void DeleteAll()
    {
      lock (_saveLock)
      {
        for (var i = 0; i < PointsOfInterest.Count; i++)
        {
          PointsOfInterest[i].Deleted = true;
          PointsOfInterest[i].ModifiedDate = DateTime.UtcNow;
        }
      }
    }

    public void RemoveDeletedPointsOfInterest()
    {
      lock (_saveLock)
      {
        for (var i = 0; i < PointsOfInterest.Count; i++)
        {
          if (!PointsOfInterest[i].Deleted)
            continue;

          PointsOfInterest.RemoveAt(i--);
        }
      }
    }
  }
}
