using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace Neocognitron
{
  /// <summary>
  /// WeightData keeps a weight matrix or a single weight value.
  /// </summary>
  [Serializable()]
  internal class WeightData
  {
    double [,] m_Data;
    double     m_DataWeightB;
    readonly WeightID id;
    int m_size;
    FullWeightId m_fullWeightsId;
    /// <summary>
    /// Initialize data.
    /// </summary>
    /// <param name="id">Index of weights.</param>
    /// <param name="aData">Weights.</param>
    public WeightData(WeightID id, double[,] aData, FullWeightId aWeightParam)
    {
      this.id = id;
      this.Data = aData;
      m_fullWeightsId = aWeightParam;
    }

    /// <summary>
    /// Initialize data.
    /// </summary>
    /// <param name="id">Index of weights.</param>
    /// <param name="aData">Weights.</param>
    public WeightData(WeightID id, double aData, FullWeightId aWeightParam)
    {
      this.id = id;
      this.m_DataWeightB = aData;
      this.m_Data = null;
      this.m_size = 1;
      m_fullWeightsId = aWeightParam;
    }

    /// <summary>
    /// Clearing a matrix puts a new zeroed square array in place, so arrays handed out before keep
    /// their old values.
    /// </summary>
    public void ClearData()
    {
      if (m_Data == null)
      {
        m_DataWeightB = 0.0;
        return;
      }
      m_Data = new double[m_size,m_size];
    }

    /// <summary>
    /// A copy of the entry; it shares the matrix, which updating or clearing the entry replaces
    /// rather than changes.
    /// </summary>
    public WeightData Clone()
    {
      return (WeightData)MemberwiseClone();
    }

    public override string  ToString()
    {
      return id.ToString();
    }


    /// <summary>
    /// Weights.
    /// </summary>
    public double [,]Data
    {
      get
      {return m_Data;}
      set
      {
        m_Data = value;
        // Size is the side of a square matrix: a 7x7 array has Length 49 and Size 7. A non-square
        // array gives a truncated root, and a null value throws here.
        m_size = (int) Math.Sqrt(m_Data.Length);
      }
    }

    /// <summary>
    /// Weights for layer U_S.
    /// </summary>
    public double DataWeightB
    {
      get
      { return m_DataWeightB;}
      set 
      { 
        m_DataWeightB = value;
        // Size 1 marks a single-value entry.
        m_size = 1;
      }
    }

    public int Size
    {
      get
      {
        return m_size;
      }
    }

    public FullWeightId WeightsIndexes
    {
      get
      { return m_fullWeightsId;}
    }
  }

  /// <summary>
  /// This class distinguishes weights according the their location in array.
  /// </summary>
  [Serializable()]
  internal class WeightID
  {
    /// <summary>
    /// Name of weights.
    /// </summary>
    private readonly String name;

    /// <summary>
    /// Initialize WeightID.
    /// </summary>
    public WeightID(String id)
    {
      this.name = id;
    }
    public WeightID(FullWeightId aWeightId)
    {
      name = CreateId(aWeightId);
    }

    public override string ToString()
    {
      return name;
    }

    /// <summary>
    /// This is need by hash-table.
    /// </summary>
    public override int GetHashCode()
    {
      // Hashing and equality use only the name string, so two ids built from equal FullWeightId
      // fields find the same entry.
      return name.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      WeightID otherName = obj as WeightID;
      if (otherName == null)
        return false;
      
      if (name == otherName.name)
        return true;
      else
        return false;
    }

    /// <summary>
    /// The id has the form type_fromLayerStage_fromIndex_toLayerStage_toIndex. The source layer
    /// normally belongs to the previous stage, so its stage is one lower; wD, wB and wA from Uc0
    /// use the same stage on both sides.
    /// </summary>
    public static String CreateId(FullWeightId aWeightId)
    {
      int stageIndex = aWeightId.stageIndex-1;
      if ((aWeightId.weightsType == WeightType.wD) || (aWeightId.weightsType == WeightType.wB) || ((aWeightId.weightsType == WeightType.wA)&&(aWeightId.fromLayer == Neocognitron.Layer.LayerType.Uc0)))
      {
        stageIndex = aWeightId.stageIndex;
      }
      // Numbers are joined without separators, so the fields must keep this order and format to
      // find weights stored earlier.
      String newID = aWeightId.weightsType.ToString() + "_" + aWeightId.fromLayer.ToString()+ stageIndex.ToString() +"_"+ aWeightId.fromIndex.ToString() +"_"+ aWeightId.toLayer.ToString() + aWeightId.stageIndex.ToString()+ "_" + aWeightId.toIndex.ToString();
      return newID;
    }
  }

}
