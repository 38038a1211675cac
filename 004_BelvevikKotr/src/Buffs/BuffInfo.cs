/*
 * Flat view of a buff built from a BuffSpec, copying its type, value, situation and unit
 * reference. Two methods map a buff to a localization key from two separate key sets. Both check
 * the situation first, so realm-tower-battle buffs get one fixed key whatever their value type;
 * otherwise they switch on the value type.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Controller;
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.View;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Buffs
{
    public class BuffInfo
    {
        public BuffTypes Type { get; set;}

        public BuffValueTypes ValueType { get; set;}

        public float Value { get; set;}

        public BuffSituations Situation { get; set; }

        public BuffUnitTypes UnitType { get; set; }

        public int UnitRefId { get; set; }

        public int UnitRefType { get; set; }

        /// <summary>
        /// Splits spec.Value into Value (its Mod) and ValueType (its Type), so both spec and
        /// spec.Value must be non-null. Id and Name aren't carried over.
        /// </summary>
        public static BuffInfo FromBuffSpec (BuffSpec spec)
        {
            return new BuffInfo { Type = spec.Type, 
                Value = spec.Value.Mod, 
                ValueType = spec.Value.Type,
                Situation = spec.Situation,
                UnitType = spec.BuffUnitType,
                UnitRefId = spec.UnitRefId,
                UnitRefType = spec.UnitRefType
            };
        }
        /// <summary>
        /// Keys from the first set. An INCREASE_SPEED buff gives "speed", but in REALM_TOWER_BATTLE
        /// the situation check wins and gives "shrine_btn_attack", the same key as INCREASE_ATTACK.
        /// </summary>
        public string GetBuffLocalizationId()
        {
            if (Situation == BuffSituations.REALM_TOWER_BATTLE) 
            {
                return "shrine_btn_attack";
            }
            else
                {
                    switch (ValueType) {
                case BuffValueTypes.INCREASE_SPEED:
                    return "speed";
        
                case BuffValueTypes.INCREASE_ATTACK:
                    return "shrine_btn_attack";
        
                case BuffValueTypes.DECREASE_HEAL_TIME:
                    return "heal_time";
        
                case BuffValueTypes.INCREASE_HEALTH:
                    return "hit_points";
        
                case BuffValueTypes.INCREASE_RESOURCES:
                    return "resources";
        
                case BuffValueTypes.INCREASE_XP_GAINED:
                    return "resources_xp";
                    
                case BuffValueTypes.GIVE_SHIELD:
                    return "buff_shrine_name_shielded_value";

                // A value type without a case is logged as an error and yields an empty key
                // instead of throwing.
                default:
                    Logger.LogModel(LogLevel.ERROR,"Unknown localisation ID for buff ValueType : " + ValueType);
                    return "";
                    }
                }
            
          
        }

           /// <summary>
           /// Same branching as GetBuffLocalizationId over a second key set; for example
           /// INCREASE_HEALTH gives "hp" here but "hit_points" there. Unknown value types are
           /// logged and give an empty string.
           /// </summary>
           public string GetBuffLocalizationId2()
        {
            if (Situation == BuffSituations.REALM_TOWER_BATTLE) 
            {
                return "realm_attack";
            }
            else
            {
                 switch (ValueType) {
                case BuffValueTypes.INCREASE_SPEED:
                    return "army_speed";
        
                case BuffValueTypes.INCREASE_ATTACK:
                    return "attack";
        
                case BuffValueTypes.DECREASE_HEAL_TIME:
                    return "heal_time_reduction";
        
                case BuffValueTypes.INCREASE_HEALTH:
                    return "hp";
        
                case BuffValueTypes.INCREASE_RESOURCES:
                    return "pvp_res_boost";
        
                case BuffValueTypes.INCREASE_XP_GAINED:
                    return "pvp_xp_boost";
                
                case BuffValueTypes.GIVE_SHIELD:
                    return "shielded";

                default:
                    Logger.LogModel(LogLevel.ERROR,"Unknown localisation ID for buff ValueType : " + ValueType);
                    return "";
                    }
            }

        }
    }
}
