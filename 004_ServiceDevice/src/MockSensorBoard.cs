/*
 * Stands in for a sensor board. It returns the same five fixed temperature readings on every call
 * and ignores the offsets passed in, with sensor 5 reading null.
 */
using NLog;
using System.Collections.Generic;
using System.IO.Ports;

namespace Service.Device
{
    public class MockSensorBoard : DeviceAbstract, ISensorBoard
    {
        public Dictionary<int, decimal?> GetTemperatures(Dictionary<int,decimal?> offsets)
        {
            return new Dictionary<int, decimal?>()
            {
                { 1, 50 },
                { 2, 40},
                { 3, 30},
                { 4, 0},
                { 5, null},
            };   
        }
    }
}
