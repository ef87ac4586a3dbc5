/*
 * Keeps the network's weights in one Hashtable. Each entry is keyed by a WeightID built from a
 * FullWeightId and holds a WeightData value with either a matrix or a single weight B. Because the
 * table is a static field, every StoreWeight instance shares it through the Weights property, and
 * the setter replaces it for all of them. Adding leaves an existing key untouched, updating
 * changes only a key that exists, and looking up a missing key gives null or 0.0.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;

namespace Neocognitron
{
	/// <summary>
	/// Names one connection by weight type, source layer and index, target layer and index, and
	/// stage. WeightID.CreateId turns these fields into the key string, so two ids with equal
	/// fields find the same entry.
	/// </summary>
	[Serializable()]
	public class FullWeightId
	{
    public WeightType weightsType;
    public Neocognitron.Layer.LayerType fromLayer;
    public int fromIndex;
    public Neocognitron.Layer.LayerType toLayer;
    public int toIndex;
    public int stageIndex;
	}

	/// <summary>
	/// Summary description for StoreWeight.
	/// </summary>
	public class StoreWeight
	{
    static Hashtable weights = new System.Collections.Hashtable(27);  // create a new hashtable;

    public Hashtable Weights
    {
      get
      { return  weights;}
      set 
      {
        weights = value;
      }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public StoreWeight()
    {
    }

    /// <summary>
    /// Zeroes an existing entry: a matrix is replaced by a new all-zero one of the same side, and a
    /// scalar is set to 0.0. A missing id does nothing.
    /// </summary>
    public void ClearWeights(FullWeightId aWeightId)
    {
      // exist.
      if (!ExistItem(aWeightId))
      {
        return;
      }
      // identify weights in hashtable.
      WeightID dataId = new WeightID(aWeightId);

      // retrieves the weights.
      object obj = weights[dataId];
      if (obj != null)
      {
        WeightData data = (WeightData) obj;
        // set weights to zero.
        data.ClearData();
      }
    }

    /// <summary>
    /// Stores the aData array itself, not a copy, under the id's key; when the id is already
    /// present, its old weights are kept and the call does nothing.
    /// </summary>
    public void AddItem(FullWeightId aWeightId,double [,] aData)
    {
      // exist.
      if (ExistItem(aWeightId))
      {
        return;
      }
      // identify weights in hashtable.
      WeightID dataId = new WeightID(aWeightId);
      WeightData data = new WeightData(dataId,aData,aWeightId);
      try
      {
        weights.Add( dataId, data);
      }
      catch (System.ArgumentException ex)
      {
        ;
      }

    }

    public void AddItemWeightB(FullWeightId aWeightId,double aData)
    {
      // exist.
      if (ExistItem(aWeightId))
      {
        return;
      }
      // identify weights in hashtable.
      WeightID dataId = new WeightID(aWeightId);
      WeightData data = new WeightData(dataId,aData,aWeightId);
      try
      {
        weights.Add( dataId, data);
      }
      catch (System.ArgumentException ex)
      {
        ;
      }
    }


    public bool IsEmpty()
    {
      if (weights.Count <= 0)
        return true;

      return false;
    }
    public void Clear()
    {
      weights.Clear();
    }
    public bool ExistItem(FullWeightId aWeightId)
    {
      // Also recreates the table when the Weights setter left it null, so the lookups below do not
      // fail on it.
      if (weights == null)
        weights = new System.Collections.Hashtable();

      if (weights.Count <= 0)
        return false;

      // identify weights in hashtable.
      WeightID dataId = new WeightID(aWeightId);

      // retrieves the weights.
      object obj = weights[dataId];
      if (obj != null)
      {
        return true;
      }
      else
        return false;
    }

    public double [,] GetDataOfItem(FullWeightId aWeightId)
    {
      if (weights.Count <= 0)
        return null;
      // identify weights in hashtable.
      WeightID dataId = new WeightID(aWeightId);

      // retrieves the weights.
      object obj = weights[dataId];
      if (obj != null)
      {
        WeightData data = (WeightData) obj;
        return data.Data;
      }

      // weights doesn't exist
      return null;
    }

    /// <summary>
    /// Unlike the matrix lookup, this skips the empty-table test; a missing id and a stored 0.0
    /// both return 0.0.
    /// </summary>
    public double GetDataOfItemWeightB(FullWeightId aWeightId)
    {
      // identify weights in hashtable.
      WeightID dataId = new WeightID(aWeightId);

      // retrieves the weights.
      object obj = weights[dataId];
      if (obj != null)
      {
        WeightData data = (WeightData) obj;
        return data.DataWeightB;
      }

      // weights doesn't exist
      return 0.0;
    }

    public void RemoveItem(FullWeightId aWeightId)
    {
      if (weights.Count <= 0)
        return;
      // identify weights in hashtable.
      WeightID dataId = new WeightID(aWeightId);

      weights.Remove(dataId);
    }

    /// <summary>
    /// Replaces the stored matrix with aNewData, which also resets the entry's side to the integer
    /// square root of its length (e.g. 25 elements give 5). Returns false, without adding, when the
    /// id is missing.
    /// </summary>
    public bool UpdateItem(FullWeightId aWeightId,double [,] aNewData)
    {
      if (weights.Count <= 0)
        return false;
      // identify weights in hashtable.
      WeightID dataId = new WeightID(aWeightId);

      // retrieves the weights.
      object obj = weights[dataId];
      if (obj != null)
      {
        WeightData data = (WeightData) obj;
        data.Data = aNewData;
        return true;
      }
      else
        return false;
    }

    public bool UpdateItemWeightB(FullWeightId aWeightId,double aNewData)
    {
      if (weights.Count <= 0)
        return false;
      // identify weights in hashtable.
      WeightID dataId = new WeightID(aWeightId);

      // retrieves the weights.
      object obj = weights[dataId];
      if (obj != null)
      {
        WeightData data = (WeightData) obj;
        data.DataWeightB = aNewData;
        return true;
      }
      else
        return false;
    }

  }
}
