/*
 * Holds one workflow read from the mapping file: its id, its name, the library and class that
 * GoSignHandler instantiates, and an operations table mapping each request type to its
 * WorkFlowRequest. WorkFlowMappingProcessor fills it through the setters, and GoSignHandler reads
 * it on each request. The operations table is stored and returned as the same reference that was
 * passed in.
 */
using System.Collections;

namespace Com.Dallanix.ADSS.Client.API.GoSign
{
    public class WorkFlow
    {
        private string m_strID;
        private string m_strName;
        private string m_strTargetClass;
        private string m_strTargetLibrary;
        private Hashtable m_htOperations;

        public WorkFlow() { }

        public void SetID(string a_strID)
        {
            m_strID = a_strID;
        }

        public string GetID()
        {
            return m_strID;
        }

        public void SetName(string a_strName)
        {
            m_strName = a_strName;
        }

        public void SetOperations(Hashtable a_htOperations)
        {
            m_htOperations = a_htOperations;
        }

        public string GetName()
        {
            return m_strName;
        }

        public Hashtable GetOperations()
        {
            return m_htOperations;
        }

        public void SetTargetClass(string a_strTargetClass)
        {
             m_strTargetClass = a_strTargetClass;
        }

        public string GetTargetClass()
        {
            return m_strTargetClass;
        }

        public void SetTargetLibrary(string a_strTargetLibrary)
        {
            m_strTargetLibrary = a_strTargetLibrary;
        }

        public string GetTargetLibrary()
        {
            return m_strTargetLibrary;
        }
    }
}
