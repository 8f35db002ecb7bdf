/*
 * Defines marker attributes that can each be placed once on a field, plus a reflection check that
 * tells whether the member named by an AirspaceClass value carries a given marker.
 */
using System;
using PRITEDEX.Freedom.Projection;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain {
    public static class RunwayAwareFlags {
        public static bool HasAttribute<A>(AirspaceClass item) where A : Attribute {
            // The member is found by item.ToString(). A value with no single named member gives an
            // empty array, so [0] throws. Inherited attributes are not counted.
            return item.GetType().GetMember(item.ToString())[0].GetCustomAttributes(typeof(A), false).GetLength(0) != 0;
            
        }
    }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class GroundspaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RunwayAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class HoldpointAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class NormalVisibilityAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class LowVisibilityAttribute : Attribute { }
     
}
