/*
 * Pairs a geometry converter for values of type T with the special columns it may read geometry
 * from. Create lets T be inferred from the converter. TryCreateGeometryConverter walks the special
 * columns in order and looks up the table column mapped to each. Every column whose data type the
 * converter accepts gets a value setter added to the caller's list. When the table's shape type is
 * set to a known type, that column also replaces the caller's column-to-geometry converter through
 * the ref parameter.
 */
using System.Data;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.Data.Feature;

public abstract class GenericGeometryConverterEntry : GeometryConverterEntry
{
  public readonly SpecialColumns.SpecialColumn[] SpecialColumns;

  public static GenericGeometryConverterEntry<T> Create<T>(string name, IGeometryConverter<T> converter, bool? zAware = null, params SpecialColumns.SpecialColumn[] specialColumns) =>
    new(name, converter, zAware, specialColumns);

  protected GenericGeometryConverterEntry(string name, bool? zAware, SpecialColumns.SpecialColumn[] specialColumns)
    : base(name, zAware)
  {
    SpecialColumns = specialColumns;
  }
}

public class GenericGeometryConverterEntry<T> : GenericGeometryConverterEntry
{
  public readonly IGeometryConverter<T> Converter;

  public GenericGeometryConverterEntry(string name, IGeometryConverter<T> converter, bool? zAware, SpecialColumns.SpecialColumn[] specialColumns)
    : base(name, zAware, specialColumns) => Converter = converter;

  public override bool IsPossibleSourceType(Type type) => Converter.IsPossibleSourceType(type);

  public override void TryCreateGeometryConverter(FeatureTable featureTable, List<IGeometryColumnValueSetter> geometryColumnValueSetters,
    ref SpecialColumns.ColumnToGeometryConverter.IColumnToGeometryConverter columnToGeometryConverter)
  {
    foreach (SpecialColumns.SpecialColumn c in SpecialColumns)
    {
      // FindColumn can give null when the table has no such column; those special columns are
      // skipped.
      DataColumn dc = featureTable.FindColumn(featureTable.SpecialColumnNames[c]);
      if ((dc != null) && Converter.IsPossibleSourceType(dc.DataType))
      {
        geometryColumnValueSetters.Add(new GenericGeometryColumnSetter<T>(dc, Converter, featureTable.SrcSpatRef));

        // Because the ref value is overwritten inside the loop, the last matching column wins. For
        // example, with two matching columns both get setters, but only the second supplies the
        // converter. With no match, the caller's value is left unchanged.
        if (featureTable.ShapeTypeSetting.IsSet && (featureTable.ShapeTypeSetting.Value != GeometryType.Unknown))
          columnToGeometryConverter = new SpecialColumns.ColumnToGeometryConverter.GenericColumnToGeometryConverter<T>(dc, featureTable.ShapeType, Converter);
      }
    }
  }
}
