/*
 * Timesheet response whose entries are Room objects, in a list starting empty.
 */
using System.Collections.Generic;

namespace SupervisorApp.Models.ResponseModels
{
    public class ResponseTimesheets : ResponseBaseModel
    {
        public List<Room> Timesheets { get; set; } = new List<Room>();
    }

}
