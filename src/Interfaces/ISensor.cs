/*
 * Declares an internal contract of four read-write properties, each typed as string.
 */
namespace BelbeZo.Interfaces
{
	interface ISensor
	{
         string Name { get; set; }
         string Time { get; set; }
         string Unit { get; set; }
         string Ver  { get; set; }
   }
}
