<?xml version="1.0" encoding="utf-8"?>
<Config>
  <LogFile>LorveRel.log</LogFile>
  <currentIPs>127.0.0.1</currentIPs>
</Config>
