/*
 * Exposes a read-only physician–patient relation for types that carry one.
 */
using LannoTix.Models.Db;

namespace LannoTix.Interfaces
{
  public interface IHaveRelation
  {
    PhysicianPatientRelation Relation { get; }
  }
}
