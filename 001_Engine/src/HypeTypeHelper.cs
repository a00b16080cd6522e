/*
 * Returns every HypeType value in the order Enum.GetValues yields them. Each call builds a new
 * list.
 */
using System;
using System.Collections.Generic;
namespace Engine{
    public static class HypeTypeHelper{
        public static IEnumerable<HypeType> AllTypes(){
            List<HypeType> returnData = new List<HypeType>();
            foreach(HypeType type in Enum.GetValues(typeof(HypeType))){
                returnData.Add(type);
            }
            return returnData;
        }
    }

}
