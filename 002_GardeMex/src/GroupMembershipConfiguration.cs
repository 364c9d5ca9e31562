/*
 * Plain data holder for a unit's group mode, slave entries and master entry, all public fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GardeMex
{
    public class GroupMembershipConfiguration
    {
        public GroupMode GroupMode;
        public List<String> Slaves;
        public String Master;


        public GroupMembershipConfiguration()
        {
        }
    }
}
