/*
 * Builds the airfield vector archive. It loads airfield records through AirfieldMapper, either
 * from its default source or from a given database path. Each record becomes an
 * AirfieldDefinition, which is passed with its location to an AirfieldArchiveBuilder writing into
 * the output directory. Errors go to the console: one while loading the list ends that import, and
 * one on a single record skips only that record. Dispose releases the builder, and AirfieldReader
 * calls it through a using block.
 */
using System;
using System.Collections.Generic;
using Garvelin.Vector.Compilation;

namespace PRITEDEX.Freedom.DataAccess.Airfields
{
	public class AirfieldVectorDataImporter : IDisposable
	{
		private readonly AirfieldArchiveBuilder _airfieldArchiveBuilder;

		public AirfieldVectorDataImporter(string outputDirPath)
		{
			_airfieldArchiveBuilder = new AirfieldArchiveBuilder(outputDirPath);
		}

		public void Import()
		{
			try
			{
				List<AirfieldImport> importList = AirfieldMapper.ImportAirfields();
				AddDataToVectorFile(importList);
			}
			catch (Exception value)
			{
				Console.WriteLine(value);
			}
		}

		public void Import(string dbPath, bool isDataProtected)
		{
			try
			{
				List<AirfieldImport> importList = AirfieldMapper.ImportAirfields(dbPath, isDataProtected);
				AddDataToVectorFile(importList);
			}
			catch (Exception value)
			{
				Console.WriteLine(value);
			}
		}

		private void AddDataToVectorFile(List<AirfieldImport> importList)
		{
			for (int i = 0; i < importList.Count; i++)
			{
				try
				{
					// A null name is stored as an empty string. PointsIndex and ShapeExtent keep
					// their default values here.
					AirfieldDefinition airfield = new AirfieldDefinition
					{
						Id = importList[i].Id,
						Name = importList[i].Name ?? string.Empty,
						Altitude = importList[i].Altitude,
						PatternAltitude = importList[i].PatternAltitude,
						PmiId = importList[i].PmiId,
						IcaoCode = importList[i].IcaoCode,
						RepairCategory = importList[i].RepairCategory,
						FuelTypes = importList[i].FuelTypes,
						FuelTypesRequest = importList[i].FuelTypesRequest,
						Frequencies = importList[i].Frequencies
					};
					_airfieldArchiveBuilder.AddAirfield(airfield, importList[i].Location);
				}
				catch (Exception value)
				{
					Console.WriteLine(value);
				}
			}
		}

		public static string GetOutputPath(string outputDirPath)
		{
			// Delegates to the generic archive builder, so the reader's existence check and the
			// importer refer to the same file.
			return VectorArchiveBuilder<AirfieldDefinition>.GetOutputPath(outputDirPath);
		}

		public void Dispose()
		{
			_airfieldArchiveBuilder.Dispose();
		}
	}
}
