/*
 * Holds a race's unit specs, commanders, commander levels and military equipment, with lookups
 * over them. Equipment forms chains through PreReqId, where -1 marks a base item. The level of a
 * piece is its position along that chain.
 */
using System.Collections.Generic;
using System;

namespace Belvevik.Kotr.Model
{
    [Serializable]
    public class RaceSpec
    {
        private string _id;
        private string _name;
        private string _description;
        private List<UnitSpec> _unitSpecs;

        internal RaceSpec(string id, string name, string description, List<UnitSpec> unitSpecs, List<CommanderSpec> commanders, 
                          CommanderLevels levels, List<Equipment> militaryEquipment)
        {
            _id = id;
            _name = name;
            _description = description;
            _unitSpecs = unitSpecs;
            CommanderSpecs = commanders;
            CommanderLevels = levels;
            // Built once from the unit list. A repeated Id keeps the last spec here, while
            // GetUnitSpec scans the list and returns the first.
            UnitSpecDict = new Dictionary<int, UnitSpec>();

            foreach(UnitSpec spec in _unitSpecs)
            {
                UnitSpecDict[spec.Id] = spec;
            }

            MilitaryEquipment = militaryEquipment;
        }

        public string Id => _id;

        public List<UnitSpec> UnitSpecs => _unitSpecs;

        public Dictionary<int, UnitSpec> UnitSpecDict { get; protected set; }

        public List<CommanderSpec> CommanderSpecs { get; protected set; }

        public CommanderLevels CommanderLevels { get; protected set; }

        public List<Equipment> MilitaryEquipment { get; private set; }

        /// <summary>
        /// Linear search that returns null when no unit has this id.
        /// </summary>
        public UnitSpec GetUnitSpec(int id)
        {
            foreach(UnitSpec unit in _unitSpecs)
            {
                if(unit.Id == id)
                {
                    return unit;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a new list, which is empty when nothing matches both the unit and the type.
        /// </summary>
        public List<Equipment> GetEquipmentForTroop(int unitId, EquipmentType equipmentType)
        {
            var equipmentList = new List<Equipment>();

            foreach (Equipment e in MilitaryEquipment)
            {
                if (e.UnitId == unitId && e.Type == equipmentType)
                {
                    equipmentList.Add(e);
                }
            }

            return equipmentList;
        }

        public Equipment GetEquipmentFromId(int equipmentId)
        {
            foreach(Equipment e in MilitaryEquipment)
            {
                if(e.Id == equipmentId)
                {
                    return e;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the ids of the unit's equipment with no prerequisite, which is the start of each
        /// chain.
        /// </summary>
        public List<int> GetBaseEquipmentForUnit(int unitId)
        {
            var equipmentList = new List<int>();

            foreach (Equipment e in MilitaryEquipment)
            {
                if (e.UnitId == unitId && e.PreReqId == -1)
                {
                    equipmentList.Add(e.Id);
                }
            }

            return equipmentList;
        }

        /// <summary>
        /// Id 0 gives level 0, and a base item gives level 1. Otherwise the level is one more than
        /// the prerequisite's, so an item whose prerequisite is a base item is level 2. Each step
        /// is a recursive call plus a linear search.
        /// </summary>
        public int GetEquipmentLevelFromId(int equipmentId)
        {
            if(equipmentId == 0)
            {
                return 0;
            }

            Equipment e = GetEquipmentFromId(equipmentId);
            if(e.PreReqId == -1)
            {
                return 1;
            }
            return GetEquipmentLevelFromId(e.PreReqId) + 1;
        }

    }
}
